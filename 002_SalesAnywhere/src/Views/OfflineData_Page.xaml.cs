/*
 * Lets the user request, poll for and download an offline copy of company data, keeping the
 * request state in the local UserDbInfo table. A request stores the returned id and time against
 * the current company and user, and ChangeLastRequestTime then locks the request button and period
 * slider while a request exists. The check handler polls that id's status, and at status 100 it
 * fills dBName, fileSize and DBperiod and enables the download button. The download handler uses
 * those fields to fetch and unpack the bundle and then record it. The progress helper is on during
 * the download and blocks back navigation until it is switched off.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Web.Services;

namespace SalesAnywhere.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OfflineData_Page : CustContentPage
	{
		private DateTime requestDateTime;
		/// <summary>
		/// Expected byte count of the bundle, set by the constructor or by the check handler; it is
		/// the divisor for download progress.
		/// </summary>
		private long fileSize;
		/// <summary>
		/// Bundle name; it forms the download URL and the temp paths, and the second constructor
		/// looks it up as a record Uuid.
		/// </summary>
		private string dBName;
		/// <summary>
		/// Period of the bundle, handed to SetDownloadTime once a download completes.
		/// </summary>
		private int DBperiod;
		/// <summary>
		/// Slider step and end-date offset; with a value of 1, a period of 7 shows today through
		/// six days ahead, so both ends are counted.
		/// </summary>
		private const int defaultDateLength = 1;
		SalesAnywhere.Model.Functional.ProgressHelper progress;

		public OfflineData_Page()
		{	InitializeComponent();
            // Sets the button, slider and last-request text from the newest stored request before
            // the period text below reads the slider value.
            ChangeLastRequestTime();
            progress = new SalesAnywhere.Model.Functional.ProgressHelper(this);

            dataSizeText.Text = string.Format(StringResources.msg_ItemPricePeriod, dateLength.Value.ToString());
            dataSizeTextLine2.Text = string.Format(StringResources.msg_FromToDate, DateTime.Now.ToString("dd MMMM"), DateTime.Now.AddDays(dateLength.Value - defaultDateLength).ToString("dd MMMM"));
            OfflineReady.Text = StringResources.lbl_noOfflineDataCanDownload;
            TimeHeading.IsVisible = false;
            downloadButton.IsEnabled = false;
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = () => {
                    OnBackButtonPressed();
                };
            }
        }
		
		/// <summary>
		/// Opens the page for a known bundle, showing the ready state only when a local record has
		/// Uuid equal to strDBName.
		/// </summary>
		public OfflineData_Page(string strDBName, long FileSize, int Period)
		{
			InitializeComponent();
            ChangeLastRequestTime();
            progress = new SalesAnywhere.Model.Functional.ProgressHelper(this);

            dataSizeText.Text = string.Format(StringResources.msg_ItemPricePeriod, dateLength.Value.ToString());
            dataSizeTextLine2.Text = string.Format(StringResources.msg_FromToDate, DateTime.Now.ToString("dd MMMM"), DateTime.Now.AddDays(dateLength.Value - defaultDateLength).ToString("dd MMMM"));
            
            dBName = strDBName;
			fileSize = FileSize;
			DBperiod = Period;
			SQLiteConnection db = new SQLiteConnection(UserDbInfo.dbpath(), true);
			var LocalRequestRecordMaster = db.Query<UserDbInfo>("select * from UserDbInfo where Uuid = ?",new object[]{dBName}).FirstOrDefault();
			db.Close();
			if (LocalRequestRecordMaster != null)
			{
				OfflineReady.Text = StringResources.lbl_OfflineDBisReady;
				TimeHeading.Text = StringResources.lbl_YourDownloadedVersionIs + LocalRequestRecordMaster.RequestTime.ToString("MM/dd/yyyy HH:mm") + " (" + LocalRequestRecordMaster.period.ToString() + ")";
				UserDbInfo LastRequestMaster = SalesAnywhere.Model.Functional.Localfunction.getLastRequest();
				// The check button stays visible only when this bundle is not the newest request,
				// so a newer pending request can still be polled.
				if (LocalRequestRecordMaster.Uuid == LastRequestMaster.Uuid) checkButton.IsVisible = false;
				ProgressBar.IsVisible = true;
				// Restores the slider to the bundle's period so the texts on the next two lines
				// describe that bundle.
				dateLength.Value = Period;
				dataSizeText.Text = string.Format(StringResources.msg_ItemPricePeriod, dateLength.Value.ToString());
				dataSizeTextLine2.Text = string.Format(StringResources.msg_FromToDate, DateTime.Now.ToString("dd MMMM"), DateTime.Now.AddDays(dateLength.Value - defaultDateLength).ToString("dd MMMM"));
				// Mirrors the request lock that ChangeLastRequestTime set, so the period cannot be
				// changed while a request exists.
				dateLength.IsEnabled = requestButton.IsEnabled;
                if (EnableBackButtonOverride)
                {
                    CustomBackButtonAction = () => {
                        OnBackButtonPressed();
                    };
                }
            }
            else
			{
				DisplayAlert(StringResources.prompt_error, StringResources.msg_cantFindLocalRequestRecord, StringResources.prompt_ok);
				InitializeComponent();
				ChangeLastRequestTime();
				
				dataSizeText.Text = string.Format(StringResources.msg_ItemPricePeriod, dateLength.Value.ToString());
				dataSizeTextLine2.Text = string.Format(StringResources.msg_FromToDate, DateTime.Now.ToString("dd MMMM"), DateTime.Now.AddDays(dateLength.Value - defaultDateLength).ToString("dd MMMM"));
				OfflineReady.Text = StringResources.lbl_noOfflineDataCanDownload;
				TimeHeading.IsVisible = false;
				downloadButton.IsEnabled = false;
			}
		}

		/// <summary>
		/// Returns true on every path so the system back action is always consumed. The page is
		/// popped only while no download progress is showing, which keeps the user on the page
		/// until the download handler switches progress off.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
            if (progress.IsOn == false)
            {
                Navigation.PopAsync();
            }

            return true;
		}
		
		/// <summary>
		/// Acts only while the button still reads the request label. It asks for a bundle covering
		/// the slider's period and stores the id returned in row 0, column 0 along with the time in
		/// column 1.
		/// </summary>
		public async void RequestData_Button_Clicked(object sender, EventArgs e)
		{
			DateTime tmpDT = DateTime.Now;
			ProgressBar.Progress = 0;
			ProgressBar_Percentage.IsVisible = false;
			ProgressBar.IsVisible = false;
			string to_addr = "";
			if (requestButton.Text == StringResources.lbl_requestData)
			{
                try
                {
                    string FBToken = Login_Page.GenerateToken();
                    // Tokens of two characters or fewer skip the request entirely, with no
                    // message.
                    if (FBToken.Length > 2)
                    {
                        DataTable ResultTable = await WS.PrepareOfflineData(WS.currentUser, WS.currentCompanyName, WS.currentDBID, Convert.ToInt32(dateLength.Value), FBToken);
                        string Return = ResultTable.Rows[0][0].ToString();
                        DateTime dateTime = Convert.ToDateTime(ResultTable.Rows[0][1]);
                        // A result starting with "Error:" is shown to the user; Substring(7) drops
                        // that prefix plus the next character, so "Error: x" shows "x".
                        if (Return.Substring(0, 6) != "Error:")
                        {
                            requestButton.Text = StringResources.lbl_requesting;
                            requestButton.IsEnabled = false;
                            checkButton.IsVisible = true;
                            SQLiteConnection db1 = new SQLiteConnection(UserDbInfo.dbpath(), true);
                            // Pending rows are this company and user's records that have no Uuid
                            // yet.
                            List<UserDbInfo> LocalRequestRecord = db1.Query<UserDbInfo>("select * from UserDbInfo where cmpName = ? and userId = ? and Uuid IS NULL", new object[] { WS.currentCompanyName, WS.currentUser });
                            db1.Close();
                            if (LocalRequestRecord.Count > 0)
                            {
                                // Reuses the first pending row for the new id and deletes the
                                // rest, so one record ends up in their place; with no pending row
                                // a new record is inserted.
                                int Count = 1;
                                foreach (var rqRecord in LocalRequestRecord)
                                {
                                    if (Count == 1)
                                    {
                                        rqRecord.FBToken = FBToken;
                                        rqRecord.Uuid = Return;
                                        rqRecord.RequestTime = dateTime;
                                        rqRecord.period = Convert.ToInt32(dateLength.Value);
                                        SQLObjBase.Update(UserDbInfo.dbpath(), rqRecord);
                                    }
                                    else
                                    {
                                        UserDbInfo.Delete(UserDbInfo.dbpath(), rqRecord.Uniq);
                                    }
                                    Count++;
                                }
                            }
                            else
                            {
                                UserDbInfo ExchangeList = new UserDbInfo();
                                ExchangeList.cmpName = WS.currentCompanyName;
                                ExchangeList.userId = WS.currentUser;
                                ExchangeList.FBToken = FBToken;
                                ExchangeList.Uuid = Return;
                                ExchangeList.RequestTime = dateTime;
                                ExchangeList.period = Convert.ToInt32(dateLength.Value);
                                SQLObjBase.Insert(UserDbInfo.dbpath(), ExchangeList);
                            }
                            List<UserDbInfo> Data = UserDbInfo.Query(UserDbInfo.dbpath(), "select * from UserDbInfo");
                            // Re-reads the stored request, which now has a time, so the request
                            // button and slider lock and the check button appears.
                            ChangeLastRequestTime();
                            requestButton.Text = StringResources.btn_Requested;
                            OfflineReady.Text = StringResources.lbl_noOfflineDataCanDownload;
                            TimeHeading.IsVisible = false;
                            downloadButton.IsEnabled = false;
                        }
                        else
                        {
                            await DisplayAlert("Error", Return.Substring(7), "ok");
                        }
                    }
                }
                catch (Exception e2)
                {
                    string exmsg = e2.Message;
                    await DisplayAlert("alert", StringResources.lbl_RequestFailedPleaseClickAgain, "ok");
                }
			}
		}

        /// <summary>
        /// Downloads the prepared bundle (output/{company}/{dBName}.zip on the service), unpacks it
        /// over the local data folder, records the download time and tells the service.
        /// </summary>
        public async void DownloadData_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();
            downloadButton.IsEnabled = false;
            downloadGrid.IsVisible = true;
            ProgressBar_Percentage.IsVisible = true;
            string zipPath = Path.Combine(Path.GetTempPath(), dBName + ".zip");
            string unzipFolder = Path.Combine(Path.GetTempPath(), dBName);
            try
            {
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(string.Format("{0}/output/{1}/{2}.zip", Setting.BaseUrl, WS.currentCompanyName, dBName), HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    using (var source = await response.Content.ReadAsStreamAsync())
                    using (var target = File.Create(zipPath))
                    {
                        byte[] buffer = new byte[81920];
                        long done = 0;
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read);
                            done += read;
                            // Progress is bytes so far over the expected size: 50000 of 200000
                            // gives 0.25 and "25%". With a fileSize of 0 the bar stays at 0.
                            ProgressBar.Progress = fileSize > 0 ? (double)done / fileSize : 0;
                            ProgressBar_Percentage.Text = (int)(ProgressBar.Progress * 100) + "%";
                        }
                    }
                }
                ProgressBar_Percentage.Text = StringResources.lbl_unzip;
                // A leftover folder from an earlier run is removed first, because extraction fails
                // when a target file already exists.
                if (Directory.Exists(unzipFolder))
                    Directory.Delete(unzipFolder, true);
                System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, unzipFolder);
                // Merges the unpacked files over the app's local data folder, replacing same-named
                // files and keeping the others.
                DirCopy(unzipFolder, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

                UserDbInfo lastRequest = SalesAnywhere.Model.Functional.Localfunction.getLastRequest();
                // Records the request time and period of the newest request as the downloaded
                // version, which check_Date_Button_Clicked later reads back.
                SalesAnywhere.Model.Functional.Localfunction.SetDownloadTime(lastRequest.RequestTime, DBperiod);
                lastRequest.Downloaded = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                SQLObjBase.Update(UserDbInfo.dbpath(), lastRequest);
                // the server may drop this user's older bundles
                List<string> older = UserDbInfo.Query(UserDbInfo.dbpath(), "select * from UserDbInfo").Where(x => x.cmpName == WS.currentCompanyName && x.userId == WS.currentUser && x.Uuid != null && x.Uuid != lastRequest.Uuid).Select(x => x.Uuid).ToList();
                // Sends the downloaded id together with this company and user's other stored ids,
                // excluding rows with no Uuid and the one just fetched.
                await WS.ZipDownloaded(lastRequest.Uuid, older, WS.currentCompanyName, WS.currentUser);
                OfflineReady.Text = StringResources.lbl_OfflineDBisReady;
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                downloadButton.IsEnabled = true;
            }
            finally
            {
                progress.Off();
            }
        }

        /// <summary>
        /// Copies a tree recursively. Each existing target file is deleted first because File.Copy
        /// without overwrite fails when the target exists.
        /// </summary>
        private void DirCopy(string sourceDir, string targetDir)
        {
            Directory.CreateDirectory(targetDir);

            foreach (var file in Directory.GetFiles(sourceDir))
            {
                if (File.Exists(Path.Combine(targetDir, Path.GetFileName(file)))) {
                    File.Delete(Path.Combine(targetDir, Path.GetFileName(file)));
                }
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)));
            }

            foreach (var directory in Directory.GetDirectories(sourceDir))
            {
                DirCopy(directory, Path.Combine(targetDir, Path.GetFileName(directory)));
            }
        }

        /// <summary>
        /// Polls the newest request's status. A negative status re-enables requesting, with a
        /// message for -1 and -10 only. Any other status is shown to the user, and 100 also checks
        /// whether the bundle can be downloaded.
        /// </summary>
        public async void Check_Button_Clicked(object sender, EventArgs e)
		{
			UserDbInfo LastRequest = SalesAnywhere.Model.Functional.Localfunction.getLastRequest();
			int status = await WS.CheckOffDBStatus(LastRequest.Uuid, WS.currentCompanyName, WS.currentUser);
			// Negative statuses unlock the request button and slider so a new request can be made.
			if (status < 0)
			{
				if (status == -1)
				{
					await DisplayAlert(StringResources.prompt_message, StringResources.lbl_offDBStatusFail, StringResources.prompt_ok);
				}
				else if (status == -10)
				{
					await DisplayAlert(StringResources.prompt_message, StringResources.lbl_offDBStatusnotfound, StringResources.prompt_ok);
				}
				requestButton.Text = StringResources.lbl_requestData;
				requestButton.IsEnabled = true;
				dateLength.IsEnabled = true;
			}
			else
			{
				if (status == 100)
				{
					string Ddata = await WS.CheckDBCanDownload(new List<string>()
					{
						LastRequest.Uuid
					}, WS.currentCompanyName, WS.currentUser);
					// A reply of "None" or an empty reply leaves the page as it was, apart from
					// the status message below.
					if (Ddata != "None" && !string.IsNullOrEmpty(Ddata))
					{
						// The reply is name|size|period: "abc|1048576|7" gives dBName "abc",
						// fileSize 1048576 and DBperiod 7.
						string[] DDatum = Ddata.Split(new string[]
						{
							"|"
						}, StringSplitOptions.None);
						dBName = DDatum[0];
						fileSize = Convert.ToInt64(DDatum[1]);
						DBperiod = Convert.ToInt32(DDatum[2]);
						checkButton.IsVisible = false;
						downloadButton.IsEnabled = true;
						downloadButton.Text = StringResources.lbl_downloadData;
						OfflineReady.Text = StringResources.lbl_OfflineDBisReady;
						TimeHeading.IsVisible = true;
						TimeHeading.Text = StringResources.lbl_YourDownloadedVersionIs + LastRequest.RequestTime.ToString("MM/dd/yyyy HH:mm") + " (" + LastRequest.period.ToString() + ")";
						ProgressBar.IsVisible = true;
					}
				}
				await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.lbl_offDBStatus, new object[]
				{
					status
				}), StringResources.prompt_ok);
				return;
			}

		}

		/// <summary>
		/// Shows the version recorded by the last completed download, or a no-data message when
		/// none was recorded.
		/// </summary>
		public async void check_Date_Button_Clicked(object sender, EventArgs e)
		{
			UserDbVension tilNow = SalesAnywhere.Model.Functional.Localfunction.getDownloadTime();
			if (tilNow != null)
			{
				await DisplayAlert(StringResources.prompt_message, StringResources.lbl_YourDownloadedVersionIs + tilNow.DownloadDate.ToString(), StringResources.prompt_ok);
			}
			else
			{
				await DisplayAlert(StringResources.prompt_message, StringResources.msg_noOfflineDataDownloaded, StringResources.prompt_ok);
			}
		}

		/// <summary>
		/// Snaps the slider to whole steps; 3.6 becomes 4, and because Math.Round rounds halves to
		/// even, 2.5 becomes 2. Setting Value raises this handler again, and that pass finds a
		/// whole number and leaves it.
		/// </summary>
		private void dateLength_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			double num = Math.Round(e.NewValue / defaultDateLength);
			dateLength.Value = num * defaultDateLength;
			dataSizeText.Text = string.Format(StringResources.msg_ItemPricePeriod, dateLength.Value.ToString());
			dataSizeTextLine2.Text = string.Format(StringResources.msg_FromToDate, DateTime.Now.ToString("dd MMMM"), DateTime.Now.AddDays(dateLength.Value - defaultDateLength).ToString("dd MMMM"));
		}

		/// <summary>
		/// With no stored request, or one whose time was never set, requesting is open and the
		/// slider resets to 1. Otherwise requesting locks, the check button shows and the slider
		/// shows the earlier period.
		/// </summary>
		public void ChangeLastRequestTime()
		{
			UserDbInfo LastRequest = SalesAnywhere.Model.Functional.Localfunction.getLastRequest();
			if (LastRequest == null || LastRequest.RequestTime == DateTime.MinValue)
			{
				requestButton.IsEnabled = true;
				checkButton.IsVisible = false;
				lastRequestText.Text = StringResources.lbl_lastRequestNone;
				dateLength.IsEnabled = requestButton.IsEnabled;
				dateLength.Value = 1;
				return;
			}
			else
			{
				requestButton.IsEnabled = false;
				checkButton.IsVisible = true;
				lastRequestText.Text = string.Format(StringResources.lbl_lastRequest, LastRequest.RequestTime.ToString("MM/dd/yyyy hh:mm tt"));
				dateLength.IsEnabled = requestButton.IsEnabled;
				dateLength.Value = LastRequest.period;
			}
		}

		/// <summary>
		/// Both methods only call OnBackButtonPressed, so they pop the page only while no progress
		/// is showing.
		/// </summary>
		private void bif()
		{
			OnBackButtonPressed();
		}
		private void big()
		{
			OnBackButtonPressed();
		}
	}
	
}
