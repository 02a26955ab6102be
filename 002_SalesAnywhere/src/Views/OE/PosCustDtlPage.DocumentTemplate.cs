/*
 * Builds one row of a table-like list: a grey grid with 28 columns, each holding a small text
 * label bound by property path to the row's data item. LoadDataTemplate lays out the columns,
 * places one label per column and returns the grid wrapped in a ViewCell. CreateCellLabel gives
 * every label its column, binding and shared look. The grey grid shows through the 3-unit column
 * spacing and padding around the near-white labels, which draws thin lines between the cells.
 */
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
	public partial class PosCustDtlPage
	{
		private sealed partial class DocumentRowTemplate
		{
			internal object LoadDataTemplate()
			{
				var grid = new Grid
				{
					BackgroundColor = new Color(0.8784313797950745, 0.8784313797950745, 0.8784313797950745, 1.0),
					ColumnSpacing = 3.0,
					Padding = new Thickness(3.0, 1.0),
					HeightRequest = 48.0
				};

				// One entry per column, in column order (indices 0 to 27): "Auto" sizes a column
				// to its content, and a number fixes its width in device-independent units.
				string[] columnWidths =
				{
					"Auto", "Auto", "65", "75", "75", "75", "Auto",
					"80", "80", "80", "80", "80", "80", "80", "80",
					"75", "45", "45", "60", "75", "75", "75",
					"Auto", "Auto", "Auto", "Auto", "95", "95"
				};
				// Parses each width string with the invariant culture, so "Auto" and numbers such
				// as "80" become GridLength values.
				var lengthConverter = new GridLengthTypeConverter();
				foreach (string width in columnWidths)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = (GridLength)lengthConverter.ConvertFromInvariantString(width)
					});
				}

				// Columns 0, 1, 6 and 22 to 25 are the "Auto" columns, so the WidthRequest set on
				// their labels sets the column width. For example, the document number column asks
				// for 170 units.
				Label docType = CreateCellLabel(0, "DocTypeFmt");
				docType.WidthRequest = 100.0;
				docType.MinimumWidthRequest = 70.0;
				grid.Children.Add(docType);

				Label docNo = CreateCellLabel(1, "DocNo");
				docNo.WidthRequest = 170.0;
				docNo.MinimumWidthRequest = 130.0;
				grid.Children.Add(docNo);

				grid.Children.Add(CreateCellLabel(2, "NoOfPayment"));
				grid.Children.Add(CreateCellLabel(3, "DocDateFMT"));
				grid.Children.Add(CreateCellLabel(4, "DueDateFMT"));
				grid.Children.Add(CreateCellLabel(5, "FullyPaidFMT"));

				Label description = CreateCellLabel(6, "Desc");
				description.WidthRequest = 170.0;
				description.MinimumWidthRequest = 130.0;
				grid.Children.Add(description);

				grid.Children.Add(CreateCellLabel(7, "DocTotalFmt"));
				grid.Children.Add(CreateCellLabel(8, "AppliedAmtFmt"));
				grid.Children.Add(CreateCellLabel(9, "CurrentBalanceFmt"));
				grid.Children.Add(CreateCellLabel(10, "DiscountAvailFmt"));
				grid.Children.Add(CreateCellLabel(11, "TaxAmountFmt"));
				grid.Children.Add(CreateCellLabel(12, "RetainageFMT"));
				grid.Children.Add(CreateCellLabel(13, "OrigRtgFmt"));
				grid.Children.Add(CreateCellLabel(14, "OutstandRtgFmt"));
				grid.Children.Add(CreateCellLabel(15, "PostDateFMT"));
				grid.Children.Add(CreateCellLabel(16, "FiscYear"));
				grid.Children.Add(CreateCellLabel(17, "FiscPeriod"));
				grid.Children.Add(CreateCellLabel(18, "Terms"));
				grid.Children.Add(CreateCellLabel(19, "DiscountDateFMT"));
				grid.Children.Add(CreateCellLabel(20, "RtgTerms"));
				grid.Children.Add(CreateCellLabel(21, "RtgDueDateFMT"));

				Label origDocument = CreateCellLabel(22, "OrigDocument");
				origDocument.WidthRequest = 170.0;
				origDocument.MinimumWidthRequest = 130.0;
				grid.Children.Add(origDocument);

				Label poNumber = CreateCellLabel(23, "PONumber");
				poNumber.WidthRequest = 170.0;
				poNumber.MinimumWidthRequest = 130.0;
				grid.Children.Add(poNumber);

				Label ordNumber = CreateCellLabel(24, "OrdNumber");
				ordNumber.WidthRequest = 170.0;
				ordNumber.MinimumWidthRequest = 130.0;
				grid.Children.Add(ordNumber);

				Label shipNumber = CreateCellLabel(25, "ShipNumber");
				shipNumber.WidthRequest = 170.0;
				shipNumber.MinimumWidthRequest = 130.0;
				grid.Children.Add(shipNumber);

				grid.Children.Add(CreateCellLabel(26, "CheckReceiptNo"));

				// This cell shows two bound values in one label. The spans use the label's binding
				// context, so a batch of 12 with entry 3 displays "12 - 3". The label's formatted
				// text replaces what its plain Text binding to CNTBTCH would show.
				Label batchEntry = CreateCellLabel(27, "CNTBTCH");
				var batchText = new FormattedString();
				var batchSpan = new Span();
				batchSpan.SetBinding(Span.TextProperty, "CNTBTCH");
				batchText.Spans.Add(batchSpan);
				batchText.Spans.Add(new Span { Text = " - " });
				var entrySpan = new Span();
				entrySpan.SetBinding(Span.TextProperty, "CNTITEM");
				batchText.Spans.Add(entrySpan);
				batchEntry.FormattedText = batchText;
				grid.Children.Add(batchEntry);

				// The grid is returned as the view of a ViewCell, typed as object.
				return new ViewCell { View = grid };
			}

			/// <summary>
			/// Places a new label in the given column and binds its Text to the path on the row's
			/// data item. It also applies the shared black 12-point text, light background, padding
			/// and vertical centring.
			/// </summary>
			private static Label CreateCellLabel(int column, string path)
			{
				var label = new Label();
				Grid.SetColumn(label, column);
				label.SetBinding(Label.TextProperty, path);
				label.TextColor = Color.Black;
				label.BackgroundColor = new Color(0.9882352948188782, 0.9882352948188782, 0.9882352948188782, 1.0);
				label.Padding = new Thickness(3.0);
				label.FontSize = 12.0;
				label.VerticalTextAlignment = TextAlignment.Center;
				return label;
			}
		}
	}
}
