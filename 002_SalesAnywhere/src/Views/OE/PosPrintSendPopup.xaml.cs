/*
 * Builds the post-sale popup for a quotation, order, shipment or invoice, and turns that document
 * into output: the server generates a PDF, which is downloaded and then shared, opened, or sent to
 * a receipt printer. Every action first works out the document number and type from Sale, using
 * the invoice number and Utility.nextPostDocType for a sale not yet posted. Generated file names
 * and downloaded flags stay in fields, so later clicks on the same popup can reuse a file instead
 * of asking the server again. Receipts go to a Bluetooth printer, or to a network printer over
 * TCP: PrintReceipt stores the printer address and the local bitmap path in fields, the WebClient
 * completion handler then calls PrintReceiptActionAsync, and that method turns the bitmap into
 * ESC/POS raster commands and sends them.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPrintSendPopup : PopupPage
    {
        /// <summary>
        /// Busy indicator for this page; the handlers switch it on before server work and off
        /// before opening a file, showing the share sheet or showing an error.
        /// </summary>
        ProgressHelper progress;
        /// <summary>
        /// Platform share service, fetched in butSend_Clicked just before the share sheet is shown.
        /// </summary>
        IShare share;

        /// <summary>
        /// When true, butSend_Clicked and butPrint_Clicked skip generation and reuse
        /// invoiceFileName. butSend_Clicked sets it through the OnInvoiceDownloaded event, while
        /// butPrint_Clicked sets it as soon as the server returns a name.
        /// </summary>
        private bool invoiceDownloaded = false;
        /// <summary>
        /// Set by OnReceiptDownloaded; when true, butView_Clicked skips generating and downloading
        /// the receipt PDF and opens the earlier local copy.
        /// </summary>
        private bool receiptDownloaded = false;
        /// <summary>
        /// Pick-slip counterpart of invoiceDownloaded. butPrint_Clicked sets it once the server
        /// returns a pick-slip name; no download event touches it.
        /// </summary>
        private bool OEPICKORDER1Downloaded = false;

        /// <summary>
        /// Server-generated report name. It is both the last part of the download URL and the local
        /// file name looked up through IFileStore.
        /// </summary>
        private string invoiceFileName;
        /// <summary>
        /// Receipt name returned by the server. butView_Clicked fills it from
        /// MSPrintCrystalReceiptAsPdf, and PrintReceipt overwrites it with the result of
        /// POSPrintGetFile.
        /// </summary>
        private string receiptFileName;
        private string OEPICKORDER1FileName;

        /// <summary>
        /// Reports are fetched from &lt;BaseUrl&gt;/output/&lt;company&gt;/&lt;name&gt; and
        /// receipts from &lt;BaseUrl&gt;/receipt/&lt;company&gt;/&lt;name&gt;; for company Demo and
        /// name R1.pdf the report URL is &lt;BaseUrl&gt;/output/Demo/R1.pdf.
        /// </summary>
        private readonly string invoiceDirectory = string.Format("{0}/output", Setting.BaseUrl);
        private readonly string receiptDirectory = string.Format("{0}/receipt", Setting.BaseUrl);

        /// <summary>
        /// Single downloader shared by all handlers. Each use sets DefineFileName before
        /// DownloadFile, so the local copy takes that name; handlers added to OnFileDownloaded
        /// learn whether saving worked.
        /// </summary>
        IDownloader downloader = DependencyService.Get<IDownloader>();


        /// <summary>
        /// Network printer address and port. PrintReceipt writes them before starting the bitmap
        /// download, and PrintReceiptActionAsync reads them later, when that download completes, so
        /// they must be set before the completion callback runs.
        /// </summary>
        string ipAddress;
        int port;

        /// <summary>
        /// Local path of PrintReceipt.BMP. PrintReceipt sets it and deletes any earlier file there,
        /// the WebClient writes the download to it, and PrintReceiptActionAsync reads it back for
        /// printing.
        /// </summary>
        string PrintReceiptFileNameWithPath;

        /// <summary>
        /// Black-and-white image stored row by row: bit y*Width+x is true where the dot at column
        /// x, row y is dark. With Width 570, row 2, column 5 is bit 1145.
        /// </summary>
        public class BitmapData
        {
            public System.Collections.BitArray Dots { get; set; }

            public int Height { get; set; }

            public int Width { get; set; }
        }

        /// <summary>
        /// Labels the buttons for the current document stage, shows the pick-slip button where it
        /// applies, and decides whether receipt printing is offered.
        /// </summary>
        public PosPrintSendPopup()
        {
            InitializeComponent();

            // Shows the customer's currency code followed by Sale.total, formatted by
            // Utility.GetFormatedNumber.
            lblTotal.Text = string.Format("{0} {1}", Utility.selectedCustomer.currency, Utility.GetFormatedNumber(Sale.total));
            progress = new ProgressHelper(this);

            // For quotations the receipt view button is disabled, and the receipt print button is
            // hidden further down.
            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION) //Quotation
            {
                butSend.Text = StringResources.pos_send_quotation;
                butPrint.Text = StringResources.pos_print_quotation;
                butView.IsEnabled = false;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER) //Order
            {
                butSend.Text = StringResources.pos_send_order_confirmation;
                butPrint.Text = StringResources.pos_print_order_confirmation;

                // The extra pick slip button appears only on orders and only for the SYVOBEX or
                // CREATIVE customizations.
                if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                {
                    butOrderPickSlip.Text = StringResources.lbl_OEPICKORDER1;
                    butOrderPickSlip.IsVisible = true;
                }
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT) //Shipment
            {
                butSend.Text = StringResources.pos_send_picking_slip;
                butPrint.Text = StringResources.pos_print_picking_slip;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE) //Invoice
            {
                butPrint.Text = StringResources.pos_print_invoice;
            }

            // Servers at or above WS.VerForWifiPrinter get the receipt print button on every
            // platform except for quotations. Older servers get it only on Android, where
            // PrintReceipt takes the Bluetooth-only path.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForWifiPrinter) >= 0)
            {
                butPrintReceipt.IsVisible = true; // new logic

                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    butPrintReceipt.IsVisible = false;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                butPrintReceipt.IsVisible = true; // old logic

                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    butPrintReceipt.IsVisible = false;
                }
            }
            else
            {
                butPrintReceipt.IsVisible = false;
            }
        }

        /// <summary>
        /// Generates the stage report once, downloads it, and hands the local file to the platform
        /// share sheet. The recipient is the customer's shipment email for shipments and invoices,
        /// and empty for other stages.
        /// </summary>
        private async void butSend_Clicked(object sender, EventArgs e)
        {
            progress.On();
            string DocNo = "";
            int DocType = -1;

            // When invoiceDownloaded is already true, generation and download are skipped and the
            // invoiceFileName from the earlier click is shared again.
            if (!invoiceDownloaded)
            {
                // A stage of -1 marks an unposted sale: its number is invoice.invoiceNo and its
                // type is Utility.nextPostDocType. Otherwise the number field follows the stage
                // (orderNo for orders and quotations, shipNo for shipments, invoiceNo for
                // invoices); for any other stage DocNo stays empty.
                if (Sale.currentDocType == -1) // new
                {
                    DocNo = Sale.invoice.invoiceNo;
                    DocType = Utility.nextPostDocType;
                }
                else
                {
                    DocType = Sale.currentDocType;
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                    {//Order or Quotation
                        DocNo = Sale.invoice.orderNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                    {
                        DocNo = Sale.invoice.shipNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                    {
                        DocNo = Sale.invoice.invoiceNo;
                    }
                }

                try
                {
                    ((Button)sender).IsEnabled = false;
                    // The server builds the PDF and returns its file name; for company Demo and
                    // name R1.pdf the download URL becomes <BaseUrl>/output/Demo/R1.pdf.
                    this.invoiceFileName = await WS.MSPrintOEReport(DocNo,
                       DocType,
                       Utility.selectedCustomer.customerId,
                       WS.currentCompanyName
                       );

                    string url = this.invoiceDirectory + "/" + WS.currentCompanyName + "/" + invoiceFileName;
                    downloader.DefineFileName = this.invoiceFileName;
                    // OnInvoiceDownloaded records the result. The share below runs after the
                    // awaited download whatever that result was.
                    downloader.OnFileDownloaded += OnInvoiceDownloaded;
                    await downloader.DownloadFile(url);
                }
                catch (Exception ex)
                {
                    // Any generation or download failure turns off the spinner, shows the parsed
                    // error and returns without sharing; the finally block still re-enables the
                    // button.
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    return;
                }
                finally
                {
                    ((Button)sender).IsEnabled = true;
                }
            }

            progress.Off();

            // Resolves the local path of invoiceFileName, the name the downloader was told to save
            // under.
            string dependencyFileNameWithPath = DependencyService.Get<IFileStore>().GetFilePath(this.invoiceFileName);
            share = DependencyService.Get<IShare>();

            string customerEmail = "";
            if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT || Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
            {
                customerEmail = Utility.selectedCustomer.shipmentEmail;
            }

            List<string> buffer = new List<string>();
            buffer.Add(dependencyFileNameWithPath);

            // On iOS the popup is closed before the share sheet opens; on other platforms it stays
            // open underneath.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }

            // Shares a one-element list holding the local report path, with the recipient chosen
            // above; the other arguments are fixed literals.
            await share.Show("Title", "", "", customerEmail, buffer);
        }

        /// <summary>
        /// Download callback for reports. A saved file marks the report as reusable; a failed save
        /// shows an alert that is not awaited and clears the flag, so the next click regenerates.
        /// </summary>
        void OnInvoiceDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                this.invoiceDownloaded = true;
            }
            else
            {
                DisplayAlert("Error", "Error Save File", "Close");
                this.invoiceDownloaded = false;
            }
        }

        /// <summary>
        /// Receipt counterpart of OnInvoiceDownloaded, attached only in butView_Clicked.
        /// </summary>
        void OnReceiptDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                this.receiptDownloaded = true;
            }
            else
            {
                DisplayAlert("Error", "Error Save File", "Close");
                this.receiptDownloaded = false;
            }
        }


        /// <summary>
        /// Closes the topmost popup.
        /// </summary>
        private async void butClose_Clicked(object sender, EventArgs e) { await PopupNavigation.Instance.PopAsync(); }


        /// <summary>
        /// Generates, downloads and opens either the stage report or, for an order, its pick slip,
        /// using the platform file viewer.
        /// </summary>
        private async void butPrint_Clicked(object sender, EventArgs e)
        {
            try
            {
                ((Button)sender).IsEnabled = false;

                string DocNo = "";
                int DocType = -1;
                progress.On();
                string pdfFullPath = "";
                // The pick slip is chosen when the stage is order and the clicked button shows
                // lbl_OEPICKORDER1, the text the constructor gives butOrderPickSlip.
                bool isOrderPickSlip = (Sale.currentDocType == Utility.SALE_STAGE_ORDER) && (((Button)sender).Text == StringResources.lbl_OEPICKORDER1);

                if (Sale.currentDocType == -1) // new
                {
                    DocNo = Sale.invoice.invoiceNo;
                    DocType = Utility.nextPostDocType;
                }
                else
                {
                    DocType = Sale.currentDocType;
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                    {//Order or Quotation
                        DocNo = Sale.invoice.orderNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                    {
                        DocNo = Sale.invoice.shipNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                    {
                        DocNo = Sale.invoice.invoiceNo;
                    }
                }

                // The server is called only when the chosen kind has not been generated yet.
                // Report and pick slip have separate flags, so an order can have both cached.
                if ((!isOrderPickSlip && !invoiceDownloaded) || (isOrderPickSlip && !OEPICKORDER1Downloaded))
                {
                    try
                    {
                        // The pick-slip service is called only when one of the listed
                        // customizations is active and the pick-slip button was clicked; every
                        // other case asks for the stage report.
                        if ((WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE")) && isOrderPickSlip)
                        {
                            OEPICKORDER1FileName = await WS.MSPrintOEPickSlip(DocNo,
                              DocType,
                              Utility.selectedCustomer.customerId,
                              WS.currentCompanyName
                              );
                            // The flag is set as soon as the server returns a name, before any
                            // download, so later clicks go straight to downloading and opening.
                            OEPICKORDER1Downloaded = true;
                        }
                        else
                        {
                            invoiceFileName = await WS.MSPrintOEReport(DocNo,
                            DocType,
                            Utility.selectedCustomer.customerId,
                            WS.currentCompanyName
                            );
                            invoiceDownloaded = true;
                        }

                    }
                    catch (Exception ex)
                    {
                        // A generation failure turns off the spinner, shows the error and returns;
                        // the outer finally still re-enables the button.
                        progress.Off();
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                        return;
                    }
                }

                // Picks the name matching the kind requested and builds its URL under the output
                // folder for the current company.
                string generatedFileName = isOrderPickSlip ? OEPICKORDER1FileName : invoiceFileName;
                pdfFullPath = this.invoiceDirectory + "/" + WS.currentCompanyName + "/" + generatedFileName;

                if (isOrderPickSlip)
                {
                    // Keeps the URL up to the first occurrence of DocNo and appends DocNo plus
                    // "_PICKSLIP.pdf". For DocNo ORD7 and a URL ending /output/Demo/ORD7_x.pdf,
                    // the result ends /output/Demo/ORD7_PICKSLIP.pdf.
                    pdfFullPath = pdfFullPath.Split(new[] { DocNo }, StringSplitOptions.RemoveEmptyEntries)[0] + DocNo + "_PICKSLIP.pdf";
                }

                // The local file takes the server-returned name even for a pick slip.
                // OnInvoiceDownloaded is attached only for the report, so a pick-slip download
                // never changes a flag.
                downloader.DefineFileName = generatedFileName;
                if (!isOrderPickSlip)
                {
                    downloader.OnFileDownloaded += OnInvoiceDownloaded;
                }

                await downloader.DownloadFile(pdfFullPath);

                // Resolves where the downloader saved generatedFileName.
                string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(generatedFileName);

                progress.Off();
                IOpenFile openfile = DependencyService.Get<IOpenFile>();
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                }
                // UWP opens the remote URL directly; other platforms open the downloaded local
                // file.
                openfile.OpenFilePath(Device.RuntimePlatform == Device.UWP ? pdfFullPath : reportFilePathOnLocal);
            }
            catch (Exception ex)
            {
                // Catches failures after generation, such as a failed download or viewer call, and
                // shows them to the user.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                ((Button)sender).IsEnabled = true;
            }
        }
        //Android back button issue
        protected override bool OnBackButtonPressed()
        {
            // Popping here and returning true handles the hardware back press, so only this popup
            // is removed; the PopAsync is not awaited.
            PopupNavigation.Instance.PopAsync();
            return true;
        }

        /// <summary>
        /// Generates the receipt as a PDF through MSPrintCrystalReceiptAsPdf and opens it: as a
        /// local download on most platforms, or by URL on UWP.
        /// </summary>
        private async void butView_Clicked(object sender, EventArgs e)
        {
            progress.On();

            string pdfFullPath = "";

            // A receipt already saved by OnReceiptDownloaded is reopened from receiptFileName
            // without contacting the server.
            if (!receiptDownloaded)
            {
                string DocNo = "";
                int DocType = -1;

                if (Sale.currentDocType == -1) // new
                {
                    DocNo = Sale.invoice.invoiceNo;
                    DocType = Utility.nextPostDocType;
                }
                else
                {
                    DocType = Sale.currentDocType;
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                    { //Order or Quotation
                        DocNo = Sale.invoice.orderNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                    {
                        DocNo = Sale.invoice.shipNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                    {
                        DocNo = Sale.invoice.invoiceNo;
                    }
                }

                try
                {

                    ((Button)sender).IsEnabled = false;

                    receiptFileName = await WS.MSPrintCrystalReceiptAsPdf(DocNo,
                        DocType,
                        WS.currentCompanyName
                        );

                    pdfFullPath = this.receiptDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;
                    // On UWP no local copy is made and OnReceiptDownloaded never runs, so
                    // receiptDownloaded stays false and every UWP click generates the receipt
                    // again.
                    if (Device.RuntimePlatform != Device.UWP)
                    {
                        downloader.DefineFileName = this.receiptFileName;
                        downloader.OnFileDownloaded += OnReceiptDownloaded;
                        await downloader.DownloadFile(pdfFullPath);
                    }
                }
                catch (Exception ex)
                {
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    return;
                }
                finally
                {
                    ((Button)sender).IsEnabled = true;
                }
            }

            // Local path for the non-UWP case, built from the receipt name stored above or in an
            // earlier click.
            string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(this.receiptFileName);

            progress.Off();
            IOpenFile openfile = DependencyService.Get<IOpenFile>();
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            openfile.OpenFilePath(Device.RuntimePlatform == Device.UWP ? pdfFullPath : reportFilePathOnLocal);
        }

        /// <summary>
        /// Starts receipt printing. On newer servers it goes straight to PrintReceipt, which checks
        /// the printer settings itself. On older servers it prints directly when printing without
        /// asking is on and a Bluetooth printer is saved, and otherwise opens the Bluetooth printer
        /// popup, which happens on Android only.
        /// </summary>
        private async void butPrintReceipt_Clicked(object sender, EventArgs e)
        {
            try
            {
                // All four action buttons are disabled first; this method does not enable them
                // again.
                butSend.IsEnabled = false;
                butView.IsEnabled = false;
                butPrintReceipt.IsEnabled = false;
                butPrint.IsEnabled = false;

                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForWifiPrinter) >= 0)
                {
                    // new logic
                    try
                    {
                        // PrintReceipt is async void and is not awaited here; it catches and
                        // reports its own errors.
                        PrintReceipt();
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    }
                }
                else
                {
                    // Old-server path: with the no-ask setting and a saved Bluetooth printer, it
                    // prints right away without opening the printer setup again.
                    if (PropertyHelper.GetUsePrinterWithoutAskingProperties()) {
                        if (!string.IsNullOrWhiteSpace(PropertyHelper.GetBluetoothPrinterProperties()))
                        {
                            //After the setup,printer will not be asking for setting up again.
                            PrintReceipt();
                        }
                        else
                        {
                            //Bluetooth printer only available at ANDROID
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                try
                                {
                                    // On Android, pushes the Bluetooth printer popup built by
                                    // Utility.InitBluetoothPrinterPopup so a printer can be
                                    // chosen; on other platforms this path does nothing.
                                    await PopupNavigation.Instance.PushAsync(new BTPrinterDetail(Utility.InitBluetoothPrinterPopup()), true);
                                }
                                catch (Exception ex)
                                {
                                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            try
                            {
                                await PopupNavigation.Instance.PushAsync(new BTPrinterDetail(Utility.InitBluetoothPrinterPopup()), true);
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
        }

        /// <summary>
        /// Sends the current document's receipt to the configured printer. With a server at or
        /// above VerForWifiPrinter, a network IP and port or a Bluetooth printer must be saved, and
        /// when the no-ask setting is off the user confirms first. Android can print over the
        /// network or Bluetooth, while iOS and other platforms use the network only. Network
        /// printing downloads a server-made image to PrintReceipt.BMP and prints it from
        /// DownloadFileCompleted. With an older server on Android, receipt bytes from
        /// MSPrintCrystalReceipt go straight to Bluetooth.
        /// </summary>
        private async void PrintReceipt()
        {
            try
            {
                progress.On();
                string pdfFullPath = "";
                bool isBlueTooth = false;

                string DocNo = "";
                int DocType = -1;

                // Column names and types for the one-row parameter table sent to the server; each
                // values list below follows this order: document number, post flag, Bluetooth
                // flag.
                List<string> parameters = new List<string>() { "strDocNum", "Postflag", "isBlueTooth" };
                List<Type> parameterTypes = new List<Type>() { typeof(string), typeof(int), typeof(bool) };

                if (Sale.currentDocType == -1) // new
                {
                    DocNo = Sale.invoice.invoiceNo;
                    DocType = Utility.nextPostDocType;
                }
                else
                {
                    DocType = Sale.currentDocType;
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                    {
                        //Order or Quotation
                        DocNo = Sale.invoice.orderNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                    {
                        DocNo = Sale.invoice.shipNo;
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                    {
                        DocNo = Sale.invoice.invoiceNo;
                    }
                }

                // New logic applies when Utility.currentVersion compares at or above
                // WS.VerForWifiPrinter; older servers fall through to the Android-only Bluetooth
                // path.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForWifiPrinter) >= 0)
                {
                    // new logic

                    if (PropertyHelper.GetUsePrinterWithoutAskingProperties())
                    {
                        // At least one printer must be fully configured, meaning both IP and port,
                        // or a Bluetooth printer; otherwise the error is shown and the settings
                        // page opened.
                        if ((!string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties())) ||
                            !string.IsNullOrEmpty(PropertyHelper.GetBluetoothPrinterProperties()))
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                // isBlueTooth becomes true only on Android with Bluetooth
                                // selected; the iOS and other-platform branches always send false.
                                if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_BlueTooth) { isBlueTooth = true; }

                                // Postflag gets Sale.currentDocType rather than DocType, so for an
                                // unposted sale it is -1 while strDocNum holds the invoice number.
                                List<string> values = new List<string>() { DocNo, Sale.currentDocType.ToString(), isBlueTooth.ToString() };

                                DataTable parameterTable = DataTableHelper.CreateTable("PrintTable", parameters, parameterTypes);
                                parameterTable = DataTableHelper.AddRowToTable(parameterTable, parameters, parameterTypes, values);

                                // The server prepares the receipt file for these parameters and
                                // returns its name, which is fetched from
                                // <BaseUrl>/receipt/<company>/<name>.
                                receiptFileName = await WS.POSPrintGetFile(parameterTable, WS.currentCompanyName);
                                pdfFullPath = this.receiptDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;

                                string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(this.receiptFileName);

                                string fileName = "PrintReceipt.BMP";

                                // On Android the bitmap goes into a company subfolder next to the
                                // IFileStore path: if GetFilePath returns /files/R1.bmp and the
                                // company is Demo, the folder is /files/Demo/.
                                string externalStoragePath = System.IO.Path.GetDirectoryName(reportFilePathOnLocal) + "/" + WS.currentCompanyName + "/";

                                if (!Directory.Exists(externalStoragePath))
                                {
                                    DirectoryInfo direx = new DirectoryInfo(externalStoragePath);
                                    direx.Create();
                                }

                                string filePath = System.IO.Path.Combine(externalStoragePath, receiptFileName);
                                PrintReceiptFileNameWithPath = System.IO.Path.Combine(externalStoragePath, fileName);
                                // Any earlier PrintReceipt.BMP is removed, so the file at this
                                // path can only come from the download started below.
                                if (File.Exists(PrintReceiptFileNameWithPath))
                                {
                                    File.Delete(PrintReceiptFileNameWithPath);
                                }

                                // Network printing needs Wi-Fi/Ethernet selected plus a saved IP
                                // and port, and Bluetooth printing needs Bluetooth selected plus a
                                // saved printer. Any other mix, such as Bluetooth selected with
                                // only an IP saved, ends with the error and the settings page.
                                if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_WifiorEthernet &&
                                !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()))
                                {
                                    ipAddress = PropertyHelper.GetWifiPrinterIPProperties();
                                    // Int32.Parse throws on a port that is not a number; this
                                    // happens before the inner try, so the outer catch reports it.
                                    port = !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()) ? Int32.Parse(PropertyHelper.GetWifiPrinterPortProperties()) : 9100;

                                    int result = 0;

                                    try
                                    {
                                        // Test connection: Wait(5000) blocks the calling thread
                                        // for up to five seconds. If the connect faults within
                                        // that time, Wait throws and the catch below sets result;
                                        // if time runs out, Connected stays false.
                                        using (var tcpClient = new TcpClient())
                                        {
                                            tcpClient.ConnectAsync(ipAddress, port).Wait(5000); // 失敗してもExceptionがないので追加必須

                                            if (tcpClient.Connected)
                                            {
                                                // The test client is closed before the download.
                                                // Printing later opens its own socket to the same
                                                // ipAddress and port.
                                                tcpClient.Dispose();
                                                using (WebClient wc = new WebClient())
                                                {
                                                    wc.DownloadFileCompleted += DownloadFileCompleted; // PrintReceiptActionAsyncイベント
                                                    // The download runs in the background and
                                                    // DownloadFileCompleted handles the outcome, so this
                                                    // method carries on to its finally block, which
                                                    // closes the popup and turns off the spinner, before
                                                    // printing has finished.
                                                    wc.DownloadFileAsync(new Uri(pdfFullPath), this.PrintReceiptFileNameWithPath);
                                                    wc.Dispose();
                                                }
                                            }
                                            else
                                            {
                                                await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                                await Navigation.PushAsync(new LoggedInSettingsPage());
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Any exception while testing the connection or starting
                                        // the download ends in the same connection-failed alert
                                        // and settings page.
                                        result = 1;
                                    }

                                    if (result == 1)
                                    {
                                        await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                        await Navigation.PushAsync(new LoggedInSettingsPage());
                                    }
                                }
                                else if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_BlueTooth &&
                                    !string.IsNullOrEmpty(PropertyHelper.GetBluetoothPrinterProperties()))
                                {
                                    // Bluetooth path: the server renders the receipt bytes from
                                    // the same parameter table. Null bytes raise
                                    // msg_FailedRetrieveReceipt to the outer catch; otherwise the
                                    // bytes go to IBlueToothService with the saved printer string.
                                    byte[] receiptToPrint = await WS.POSPrintCrystalReceipt(parameterTable, WS.currentCompanyName);
                                    if (receiptToPrint == null) throw new Exception(StringResources.msg_FailedRetrieveReceipt);
                                    await DependencyService.Get<IBlueToothService>().Print(PropertyHelper.GetBluetoothPrinterProperties(), receiptToPrint);
                                }
                                else
                                {
                                    await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                    await Navigation.PushAsync(new LoggedInSettingsPage());
                                }
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                // iOS prints over the network only; the bitmap folder is
                                // LocalApplicationData plus the company name, joined with forward
                                // slashes.
                                List<string> values = new List<string>() { DocNo, Sale.currentDocType.ToString(), isBlueTooth.ToString()};

                                DataTable parameterTable = DataTableHelper.CreateTable("PrintTable", parameters, parameterTypes);
                                parameterTable = DataTableHelper.AddRowToTable(parameterTable, parameters, parameterTypes, values);

                                receiptFileName = await WS.POSPrintGetFile(parameterTable, WS.currentCompanyName);
                                pdfFullPath = this.receiptDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;
                                string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(this.receiptFileName);
                                string fileName = "PrintReceipt.BMP";
                                string externalStoragePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/" + WS.currentCompanyName + "/";

                                if (!Directory.Exists(externalStoragePath))
                                {
                                    DirectoryInfo direx = new DirectoryInfo(externalStoragePath);
                                    direx.Create();
                                }

                                string filePath = System.IO.Path.Combine(externalStoragePath, receiptFileName);
                                PrintReceiptFileNameWithPath = System.IO.Path.Combine(externalStoragePath, fileName);
                                if (File.Exists(PrintReceiptFileNameWithPath))
                                {
                                    File.Delete(PrintReceiptFileNameWithPath);
                                }

                                int result = 0;
                                // iOS keeps the caught exception so its own message is shown after
                                // "Error: ". Here a bad port number is also caught this way,
                                // because parsing happens inside the try.
                                Exception printError = null;

                                try
                                {
                                    if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_WifiorEthernet &&
                                    !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()))
                                    {
                                        ipAddress = PropertyHelper.GetWifiPrinterIPProperties();
                                        port = !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()) ? Int32.Parse(PropertyHelper.GetWifiPrinterPortProperties()) : 9100;

                                        using (var tcpClient = new TcpClient())
                                        {
                                            tcpClient.ConnectAsync(ipAddress, port).Wait(5000); // 失敗してもExceptionがないので追加必須

                                            if (tcpClient.Connected)
                                            {
                                                tcpClient.Dispose();
                                                using (WebClient wc = new WebClient())
                                                {
                                                    wc.DownloadFileCompleted += DownloadFileCompleted; // PrintReceiptActionAsyncイベント
                                                    wc.DownloadFileAsync(new Uri(pdfFullPath), this.PrintReceiptFileNameWithPath);
                                                    wc.Dispose();
                                                }
                                            }
                                            else
                                            {
                                                await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                                await Navigation.PushAsync(new LoggedInSettingsPage());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                        await Navigation.PushAsync(new LoggedInSettingsPage());
                                    }

                                }
                                catch (Exception ex)
                                {
                                    printError = ex;
                                    result = 1;
                                }

                                if (result == 1)
                                {
                                    await DisplayAlert(StringResources.prompt_error, "Error: " + printError.Message, StringResources.prompt_ok);
                                }
                            }
                            else
                            {
                                // Other platforms repeat the iOS steps but build the folder with
                                // backslashes, as in <LocalApplicationData>\Demo\PrintReceipt.BMP.
                                // No try wraps the connection test, so its exceptions reach the
                                // outer catch.
                                List<string> values = new List<string>() { DocNo, Sale.currentDocType.ToString(), isBlueTooth.ToString() };

                                DataTable parameterTable = DataTableHelper.CreateTable("PrintTable", parameters, parameterTypes);
                                parameterTable = DataTableHelper.AddRowToTable(parameterTable, parameters, parameterTypes, values);

                                receiptFileName = await WS.POSPrintGetFile(parameterTable, WS.currentCompanyName);
                                pdfFullPath = this.receiptDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;
                                string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(this.receiptFileName);
                                string fileName = "PrintReceipt.BMP";
                                string externalStoragePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\" + WS.currentCompanyName + "\\";

                                if (!Directory.Exists(externalStoragePath))
                                {
                                    DirectoryInfo direx = new DirectoryInfo(externalStoragePath);
                                    direx.Create();
                                }

                                string filePath = System.IO.Path.Combine(externalStoragePath, receiptFileName);
                                PrintReceiptFileNameWithPath = System.IO.Path.Combine(externalStoragePath, fileName);
                                if (File.Exists(PrintReceiptFileNameWithPath))
                                {
                                    File.Delete(PrintReceiptFileNameWithPath);
                                }

                                if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_WifiorEthernet &&
                                !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()))
                                {
                                    ipAddress = PropertyHelper.GetWifiPrinterIPProperties();
                                    port = !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()) ? Int32.Parse(PropertyHelper.GetWifiPrinterPortProperties()) : 9100;

                                    using (var tcpClient = new TcpClient())
                                    {
                                        tcpClient.ConnectAsync(ipAddress, port).Wait(5000); // 失敗してもExceptionがないので追加必須

                                        if (tcpClient.Connected)
                                        {
                                            tcpClient.Dispose();
                                            using (WebClient wc = new WebClient())
                                            {
                                                wc.DownloadFileCompleted += DownloadFileCompleted; // PrintReceiptActionAsyncイベント
                                                wc.DownloadFileAsync(new Uri(pdfFullPath), this.PrintReceiptFileNameWithPath);
                                                wc.Dispose();
                                            }
                                        }
                                        else
                                        {
                                            await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                            await Navigation.PushAsync(new LoggedInSettingsPage());
                                        }
                                    }
                                }
                                else
                                {
                                    await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                    await Navigation.PushAsync(new LoggedInSettingsPage());
                                }
                            }
                        }
                        else
                        {
                            // No usable printer is saved: the error is shown and the settings page
                            // is pushed.
                            await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                            await Navigation.PushAsync(new LoggedInSettingsPage());
                        }
                    }
                    else
                    {
                        // Ask-first mode: the same printer check as above, followed by a yes/no
                        // confirmation before anything is sent to the server.
                        if ((!string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties())) ||
                            !string.IsNullOrEmpty(PropertyHelper.GetBluetoothPrinterProperties()))
                        {
                            bool confirmed = false;
                            // Answering no skips all printing; the finally block still runs,
                            // closing the top popup and the spinner.
                            confirmed = await DisplayAlert(StringResources.prompt_confirm, StringResources.prompt_confirmToPrint, StringResources.prompt_yes, StringResources.prompt_no);

                            if (confirmed)
                            {
                                // The confirmed Android path has the same steps as the no-ask
                                // Android path above: choose the Bluetooth flag, build the
                                // parameter row, fetch the file, then print by network or
                                // Bluetooth.
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_BlueTooth) { isBlueTooth = true; }

                                    List<string> values = new List<string>() { DocNo, Sale.currentDocType.ToString(), isBlueTooth.ToString() };

                                    DataTable parameterTable = DataTableHelper.CreateTable("PrintTable", parameters, parameterTypes);
                                    parameterTable = DataTableHelper.AddRowToTable(parameterTable, parameters, parameterTypes, values);

                                    receiptFileName = await WS.POSPrintGetFile(parameterTable, WS.currentCompanyName);
                                    pdfFullPath = this.receiptDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;

                                    string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(this.receiptFileName);

                                    string fileName = "PrintReceipt.BMP";

                                    string externalStoragePath = System.IO.Path.GetDirectoryName(reportFilePathOnLocal) + "/" + WS.currentCompanyName + "/";

                                    if (!Directory.Exists(externalStoragePath))
                                    {
                                        DirectoryInfo direx = new DirectoryInfo(externalStoragePath);
                                        direx.Create();
                                    }

                                    string filePath = System.IO.Path.Combine(externalStoragePath, receiptFileName);
                                    PrintReceiptFileNameWithPath = System.IO.Path.Combine(externalStoragePath, fileName);
                                    if (File.Exists(PrintReceiptFileNameWithPath))
                                    {
                                        File.Delete(PrintReceiptFileNameWithPath);
                                    }

                                    if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_WifiorEthernet &&
                                        !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()))
                                    {
                                        ipAddress = PropertyHelper.GetWifiPrinterIPProperties();
                                        port = !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()) ? Int32.Parse(PropertyHelper.GetWifiPrinterPortProperties()) : 9100;

                                        int result = 0;
                                        try
                                        {
                                            using (var tcpClient = new TcpClient())
                                            {
                                                tcpClient.ConnectAsync(ipAddress, port).Wait(5000); // 失敗してもExceptionがないので追加必須

                                                if (tcpClient.Connected)
                                                {
                                                    tcpClient.Dispose();
                                                    using (WebClient wc = new WebClient())
                                                    {
                                                        wc.DownloadFileCompleted += DownloadFileCompleted; // PrintReceiptActionAsyncイベント
                                                        wc.DownloadFileAsync(new Uri(pdfFullPath), this.PrintReceiptFileNameWithPath);
                                                        wc.Dispose();
                                                    }
                                                }
                                                else
                                                {
                                                    await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                                    await Navigation.PushAsync(new LoggedInSettingsPage());
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            result = 1;
                                        }

                                        if (result == 1)
                                        {
                                            await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                            await Navigation.PushAsync(new LoggedInSettingsPage());
                                        }
                                    }
                                    else if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_BlueTooth &&
                                        !string.IsNullOrEmpty(PropertyHelper.GetBluetoothPrinterProperties()))
                                    {
                                        byte[] receiptToPrint = await WS.POSPrintCrystalReceipt(parameterTable, WS.currentCompanyName);
                                        if (receiptToPrint == null) throw new Exception(StringResources.msg_FailedRetrieveReceipt);
                                        await DependencyService.Get<IBlueToothService>().Print(PropertyHelper.GetBluetoothPrinterProperties(), receiptToPrint);
                                    }
                                    else
                                    {
                                        await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                        await Navigation.PushAsync(new LoggedInSettingsPage());
                                    }
                                }
                                else if (Device.RuntimePlatform == Device.iOS)
                                {
                                    // The confirmed iOS path matches the no-ask iOS path, network
                                    // only, with the exception message shown on failure.
                                    List<string> values = new List<string>() { DocNo, Sale.currentDocType.ToString(), isBlueTooth.ToString() };

                                    DataTable parameterTable = DataTableHelper.CreateTable("PrintTable", parameters, parameterTypes);
                                    parameterTable = DataTableHelper.AddRowToTable(parameterTable, parameters, parameterTypes, values);

                                    receiptFileName = await WS.POSPrintGetFile(parameterTable, WS.currentCompanyName);
                                    pdfFullPath = this.receiptDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;
                                    string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(this.receiptFileName);
                                    string fileName = "PrintReceipt.BMP";
                                    string externalStoragePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/" + WS.currentCompanyName + "/";

                                    if (!Directory.Exists(externalStoragePath))
                                    {
                                        DirectoryInfo direx = new DirectoryInfo(externalStoragePath);
                                        direx.Create();
                                    }

                                    string filePath = System.IO.Path.Combine(externalStoragePath, receiptFileName);
                                    PrintReceiptFileNameWithPath = System.IO.Path.Combine(externalStoragePath, fileName);
                                    if (File.Exists(PrintReceiptFileNameWithPath))
                                    {
                                        File.Delete(PrintReceiptFileNameWithPath);
                                    }

                                    int result = 0;
                                    Exception printError = null;

                                    try
                                    {
                                        if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_WifiorEthernet &&
                                        !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()))
                                        {
                                            ipAddress = PropertyHelper.GetWifiPrinterIPProperties();
                                            port = !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()) ? Int32.Parse(PropertyHelper.GetWifiPrinterPortProperties()) : 9100;

                                            using (var tcpClient = new TcpClient())
                                            {
                                                tcpClient.ConnectAsync(ipAddress, port).Wait(5000); // 失敗してもExceptionがないので追加必須

                                                if (tcpClient.Connected)
                                                {
                                                    tcpClient.Dispose();
                                                    using (WebClient wc = new WebClient())
                                                    {
                                                        wc.DownloadFileCompleted += DownloadFileCompleted; // PrintReceiptActionAsyncイベント
                                                        wc.DownloadFileAsync(new Uri(pdfFullPath), this.PrintReceiptFileNameWithPath);
                                                        wc.Dispose();
                                                    }
                                                }
                                                else
                                                {
                                                    await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                                    await Navigation.PushAsync(new LoggedInSettingsPage());
                                                }
                                            }
                                        }
                                        else
                                        {
                                            await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                            await Navigation.PushAsync(new LoggedInSettingsPage());
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        printError = ex;
                                        result = 1;
                                    }

                                    if (result == 1)
                                    {
                                        await DisplayAlert(StringResources.prompt_error, "Error: " + printError.Message, StringResources.prompt_ok);
                                    }
                                }
                                else
                                {
                                    // The confirmed path for other platforms matches the no-ask
                                    // version, with backslash-separated folders and no local catch
                                    // around the connection test.
                                    List<string> values = new List<string>() { DocNo, Sale.currentDocType.ToString(), isBlueTooth.ToString() };

                                    DataTable parameterTable = DataTableHelper.CreateTable("PrintTable", parameters, parameterTypes);
                                    parameterTable = DataTableHelper.AddRowToTable(parameterTable, parameters, parameterTypes, values);

                                    receiptFileName = await WS.POSPrintGetFile(parameterTable, WS.currentCompanyName);
                                    pdfFullPath = this.receiptDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;
                                    string reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(this.receiptFileName);
                                    string fileName = "PrintReceipt.BMP";
                                    string externalStoragePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\" + WS.currentCompanyName + "\\";

                                    if (!Directory.Exists(externalStoragePath))
                                    {
                                        DirectoryInfo direx = new DirectoryInfo(externalStoragePath);
                                        direx.Create();
                                    }

                                    string filePath = System.IO.Path.Combine(externalStoragePath, receiptFileName);
                                    PrintReceiptFileNameWithPath = System.IO.Path.Combine(externalStoragePath, fileName);
                                    if (File.Exists(PrintReceiptFileNameWithPath))
                                    {
                                        File.Delete(PrintReceiptFileNameWithPath);
                                    }

                                    if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_WifiorEthernet &&
                                    !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterIPProperties()) && !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()))
                                    {
                                        ipAddress = PropertyHelper.GetWifiPrinterIPProperties();
                                        port = !string.IsNullOrEmpty(PropertyHelper.GetWifiPrinterPortProperties()) ? Int32.Parse(PropertyHelper.GetWifiPrinterPortProperties()) : 9100;

                                        using (var tcpClient = new TcpClient())
                                        {
                                            tcpClient.ConnectAsync(ipAddress, port).Wait(5000); // 失敗してもExceptionがないので追加必須

                                            if (tcpClient.Connected)
                                            {
                                                tcpClient.Dispose();
                                                using (WebClient wc = new WebClient())
                                                {
                                                    wc.DownloadFileCompleted += DownloadFileCompleted; // PrintReceiptActionAsyncイベント
                                                    wc.DownloadFileAsync(new Uri(pdfFullPath), this.PrintReceiptFileNameWithPath);
                                                    wc.Dispose();
                                                }
                                            }
                                            else
                                            {
                                                await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                                await Navigation.PushAsync(new LoggedInSettingsPage());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                                        await Navigation.PushAsync(new LoggedInSettingsPage());
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Ask-first mode with no saved printer gives the same connection error
                            // and settings page.
                            await DisplayAlert(StringResources.prompt_error, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                            await Navigation.PushAsync(new LoggedInSettingsPage());
                        }
                    }
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    // old logic

                    byte[] receiptToPrint = await WS.MSPrintCrystalReceipt(DocNo,
                        Sale.currentDocType,
                        WS.currentCompanyName
                        );

                    // Old-server Android path: the receipt for DocNo and the raw
                    // Sale.currentDocType comes back as bytes and is printed on the saved
                    // Bluetooth printer; null bytes become an error. On other platforms with an
                    // old server nothing is printed.
                    if (receiptToPrint == null) throw new Exception(StringResources.msg_FailedRetrieveReceipt);

                    await DependencyService.Get<IBlueToothService>().Print(PropertyHelper.GetBluetoothPrinterProperties(), receiptToPrint);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // On newer servers the top popup is closed after every outcome, success or error,
                // if any popup is open; the spinner is always switched off.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForWifiPrinter) >= 0)
                {
                    if (PopupNavigation.Instance.PopupStack.Count != 0)
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                }
                progress.Off();
            }
        }

        #region CallBacl

        /// <summary>
        /// Public entry that saves the given Bluetooth printer string and then runs the whole
        /// receipt print again with the new setting.
        /// </summary>
        public void BluetoothPrinterSetupCallBack(string printerString)
        {
            PropertyHelper.UpdateBluetoothPrinterProperties(printerString);
            PrintReceipt();
        }

        #endregion

        #region Image Provider Implement

        /// <summary>
        /// Converts the image file into an ESC/POS byte stream: printer reset, 24-dot line spacing,
        /// then one 24-dot bit-image band per 24 rows, then line spacing set to 30 dots.
        /// </summary>
        private static IEnumerable<Byte> GetImageBytes(string imagePath)
        {
            //set the image bytes
            var bitmapData = GetBitmapData(imagePath);
            var dots = bitmapData.Dots;

            // ESC * takes the dot width as two bytes, low first; on a little-endian device a width
            // of 570 (0x023A) gives 0x3A then 0x02.
            byte[] width = System.BitConverter.GetBytes(bitmapData.Width);

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                // ESC @ resets the printer, and ESC 3 24 sets the line spacing to 24 dots, the
                // height of one band, so bands printed one after another leave no gaps.
                bw.Write(Convert.ToChar(0x1B));
                bw.Write(Convert.ToChar(0x40)); // ESC @ 極めて重要
                bw.Write(Convert.ToChar(0x1B));
                bw.Write(Convert.ToChar(0x33));
                bw.Write(Convert.ToByte(24));

                // Each pass prints rows i to i+23. With Height 900 there are 38 passes (i = 0 to
                // 888), and rows 900 to 911 of the last band come out blank.
                for (int i = 0; i < bitmapData.Height; i += 24)
                {
                    bw.Write(Convert.ToChar(0x1B));
                    // ESC * with mode 33 selects 24-dot double-density bit image; Width columns of
                    // three bytes each follow.
                    bw.Write(Convert.ToChar(0x2A));
                    bw.Write(Convert.ToByte(33)); 

                    bw.Write(width[0]);
                    bw.Write(width[1]);

                    for (int x = 0; x < bitmapData.Width; ++x)
                    {
                        for (int k = 0; k < 3; ++k)
                        {
                            byte slice = 0;
                            for (int b = 0; b < 8; ++b)
                            {
                                // Since i is a multiple of 24, y equals i + 8k + b. For i = 24, k
                                // = 1, b = 3 this gives row 35, and at x = 10 with width 570 the
                                // bit index is 35*570 + 10 = 19960.
                                int y = (((i / 8) + k) * 8) + b;
                                int yaxis = y * bitmapData.Width;
                                int yi = yaxis + x;

                                bool v = false;
                                // Indexes past the end of the dot array, which happens only for
                                // rows below the image height, are printed as white.
                                if (yi < dots.Length)
                                {
                                    v = dots[yi];
                                }
                                // Bit 7 holds the top dot of each 8-dot slice, so b = 0 sets 0x80.
                                slice |= (byte)((v ? 1 : 0) << (7 - b));
                            }

                            bw.Write(slice);
                        }
                    }

                    // The line feed moves the paper down one band, using the 24-dot spacing set
                    // earlier.
                    bw.Write(Convert.ToChar(0x0A)); // \n
                }

                // After the image, ESC 3 30 sets the line spacing to 30 dots for the text that
                // follows.
                bw.Write(Convert.ToChar(0x1B));
                bw.Write(Convert.ToChar(0x33));
                bw.Write(Convert.ToByte(30));

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Decodes the image, scales it to 570 dots wide by nearest-pixel sampling, and marks each
        /// dot dark or light by a brightness threshold.
        /// </summary>
        private static BitmapData GetBitmapData(string imagePath)
        {
            using (var bitmap = SkiaSharp.SKBitmap.Decode(File.ReadAllBytes(imagePath)))
            {
                int w = 0;
                // Both sides are scaled by 570 divided by the source width: a 380x600 image gives
                // ratio 1.5 and a 570x900 dot grid.
                var ratioTo570 = 570.0 / bitmap.Width;
                int height = (int)(bitmap.Height * ratioTo570);
                int width = (int)(bitmap.Width * ratioTo570);
                var dots = new System.Collections.BitArray(width * height);

                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        // Each target dot reads the source pixel at its position divided by the
                        // ratio, truncated; with ratio 1.5, target column 300 reads source column
                        // 200.
                        var xaxis = (int)(x / ratioTo570);
                        var yaxis = (int)(y / ratioTo570);
                        var color = bitmap.GetPixel(xaxis, yaxis);

                        // Weighted sum of red, green and blue; a dot is dark below 127. White
                        // (255,255,255) gives 146, so it stays light; pure red (255,0,0) gives 76,
                        // so it prints dark.
                        var luminance = (int)(color.Red * 0.3 + color.Green * 0.16 + color.Blue * 0.114);

                        // w counts up as y*width + x, which matches the row-major layout that
                        // GetImageBytes reads.
                        dots[w] = luminance < 127;
                        ++w;
                    }
                }

                // Height and Width use the same formula as height and width above, so they always
                // match the size of the dot array.
                return new BitmapData()
                {
                    Dots = dots,
                    Height = (int)(bitmap.Height * ratioTo570),
                    Width = (int)(bitmap.Width * ratioTo570)
                };
            }
        }


        /// <summary>
        /// Runs when the WebClient finishes writing PrintReceipt.BMP. The print task is awaited
        /// only when the download succeeded; a download or print error is shown to the user.
        /// </summary>
        private async void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A download cancelled without an error is turned into msg_FailedRetrieveReceipt,
                // so either case ends in the alert below.
                if (e.Error != null || e.Cancelled) throw e.Error ?? new Exception(StringResources.msg_FailedRetrieveReceipt);
                await PrintReceiptActionAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
        }

        /// <summary>
        /// Opens a TCP socket to the saved network printer, sends the rendered bitmap with feed and
        /// cut commands, and closes the socket.
        /// </summary>
        private async Task PrintReceiptActionAsync()
        {
            TimeSpan ts = TimeSpan.FromSeconds(5);
            // The connection uses the ipAddress and port set by PrintReceipt; the five-second
            // timeouts apply to send and receive, not to the connect.
            using (var socket = new Socket(SocketType.Stream, ProtocolType.IP))
            {
                socket.SendTimeout = (int)ts.TotalMilliseconds;
                socket.ReceiveTimeout = (int)ts.TotalMilliseconds;
                await Task.Factory.FromAsync(socket.BeginConnect,
                    socket.EndConnect,
                    this.ipAddress,
                    this.port,
                    null);

                // GS V 1 is the ESC/POS paper-cut command. The payload is the image, nine CRLF
                // pairs, the cut, and then three more CRLF pairs.
                byte[] CutCmd = { 0x1d, 0x56, 0x1 };
                String LF = "\r\n";
                byte[] buffer = System.Text.Encoding.ASCII.GetBytes(LF);

                List<byte> printData = new List<byte>();
                string filePath = this.PrintReceiptFileNameWithPath; // ADDED in Local Storage
                printData.AddRange(GetImageBytes(filePath));
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(CutCmd);
                printData.AddRange(buffer);
                printData.AddRange(buffer);
                printData.AddRange(buffer);

                // Sends the whole buffer in one blocking Send; the using block then closes the
                // socket.
                socket.Send(printData.ToArray());
            }
        }

        #endregion
    }
}
