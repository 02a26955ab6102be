/*
 * Settings screen where the user sets the server address, port, HTTPS use and app language.
 * Save_Clicked writes the entries into the static Setting fields and saved properties, refreshes
 * the WS connection and probes the server. It leaves the page only when the server's version is at
 * least 6.8.0.0. Changing the language rebuilds both the login page and this page so they show the
 * new language.
 */
using SalesAnywhere.Model.Functional;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Setting_Page : ContentPage
    {
        ProgressHelper progress;
        /// <summary>
        /// Login page below this one; it is replaced when the language changes.
        /// </summary>
        ContentPage parent;

        public Setting_Page(ContentPage login)
        {
            InitializeComponent();
            parent = login;
            progress = new ProgressHelper(this);
            initEditor();
            // Runs after initEditor, so if filling IpEditor fires IpEditor_TextChanged, the toggle
            // still ends at the stored value.
            HttpsToggle.IsToggled = PropertyHelper.GetIsHttpsProperties();
            pickLanguage.ItemsSource = Languages.SupportedLanguages;
            // The selection is set before the handler is attached, so this first selection does
            // not trigger a language change.
            InitLanguagePicker();
            pickLanguage.SelectedIndexChanged += PickLanguage_SelectedIndexChanged;
        }

        private void InitLanguagePicker()
        {
            Language language = Languages.Current;
            var collection = (pickLanguage.ItemsSource as System.Collections.Generic.List<Language>);
            // FindIndex gives -1 when no culture matches, which leaves the picker with no
            // selection.
            pickLanguage.SelectedIndex = collection.FindIndex((x) => x.Culture.Equals(language.Culture));
        }
        private async void PickLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The preference is saved even when the chosen culture is already the current one.
            var selectedLang = (pickLanguage.SelectedItem as Language);
            PropertyHelper.LanguagePreference = selectedLang;
            if (!selectedLang.Culture.Equals(Languages.Current.Culture))
            {
                Languages.SetLanguage(selectedLang);
                // Example: the stack [Login, Settings] becomes [Login', Settings', Settings], and
                // the pop leaves [Login', Settings'].
                Navigation.RemovePage(parent);
                ContentPage login = new Login_Page();
                Navigation.InsertPageBefore(login, this);
                ContentPage setting = new Setting_Page(login);
                Navigation.InsertPageBefore(setting, this);
                await Navigation.PopAsync();
            }
        }

        private void initEditor()
        {
            if (!Setting.IsDemo())
            {
                IpEditor.Text = PropertyHelper.GetIpProperties();
                PortEditor.Text = PropertyHelper.GetPortProperties().ToString();
            }  
            // A default or zero port shows as blank. Saving a blank port with an address then
            // stores Setting.defaultPort.
            if(Setting.isDefaultPort() || PortEditor.Text == "0")
            {
                PortEditor.Text = "";
            } 
        }

        private async void Save_Clicked(object sender, EventArgs args)
        {
            // An empty address falls back to the demo address and demo port. A port that was typed
            // in still overrides the demo port below.
            if (!string.IsNullOrEmpty(IpEditor.Text))
            {
                Setting.ipAddress = IpEditor.Text;     
            }
            else
            {
                Setting.ipAddress = Setting.demoIpAddress;
                Setting.port = Setting.demoDefaultPort;
            }
            
            if (!string.IsNullOrEmpty(PortEditor.Text))
            {
                // Int32.Parse throws on text such as "99999x"; the error is shown as an alert.
                try
                {
                    Setting.port = Int32.Parse(PortEditor.Text);
                }
                catch (Exception e)
                {
                    await DisplayAlert(StringResources.prompt_error, e.Message, StringResources.prompt_ok);
                    return;
                }
            }
            else if (!string.IsNullOrEmpty(IpEditor.Text))
            {
                Setting.port = Setting.defaultPort;
            }

            try
            {
                // The demo address is always saved with HTTPS on, whatever the toggle shows.
                if (HttpsToggle.IsToggled || (!HttpsToggle.IsToggled && Setting.ipAddress == Setting.demoIpAddress))
                {
                    PropertyHelper.UpdateIsHttpsProperties(true);
                    WS.UpdateConnection();
                    PropertyHelper.UpdateConnectionProperties(Setting.ipAddress, Setting.port, true);
                }
                else
                {
                    PropertyHelper.UpdateIsHttpsProperties(false);
                    WS.UpdateConnection();
                    PropertyHelper.UpdateConnectionProperties(Setting.ipAddress, Setting.port, false);
                }

                try
                {
                    // If the server answers over HTTPS, the saved settings switch to HTTPS even
                    // when the toggle was off.
                    if (await WS.IsHttps())
                    { 
                        PropertyHelper.UpdateIsHttpsProperties(true);
                        WS.UpdateConnection();
                        PropertyHelper.UpdateConnectionProperties(Setting.ipAddress, Setting.port, true);
                    }

                    try
                    {
                        Utility.currentVersion = await WS.GetVersion();

                        if (Utility.CompareWebServiceVer(Utility.currentVersion, "6.8.0.0") < 0) //prevent user from proceeding if web service current version is earlier than required ver.
                        {
                            await DisplayAlert(StringResources.prompt_error, String.Format(StringResources.errWebServiceNotSupported, Utility.currentVersion), StringResources.btn_ok);
                            return;
                        }
                        else
                        {
                            await Navigation.PopAsync();
                        }
                    }
                    catch { }
                }
                catch { throw; }
                
            }

            catch (Exception e)
            {
                await DisplayAlert(StringResources.prompt_error, e.Message, StringResources.prompt_ok);
            }
        }

        private void IpEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The toggle turns off only when the field was blank before this change.
            if (string.IsNullOrWhiteSpace(e.OldTextValue))
            {
                HttpsToggle.IsToggled = false;
            }
        }
    }
}
