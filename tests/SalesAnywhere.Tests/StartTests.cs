// Issues 2-4: the rules the start rests on, the start, the server settings, logging in (which the licence refuses)
// and the session behind that check: home page by rights, session lost, log out.
using SalesAnywhere.Model.Functional;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class StartTests
    {
        [Fact]
        public void VersionGatesCompareNumbersNotText()
        {
            // A text comparison would rank "6.10" below "6.9" because '1' sorts before '9';
            // compared part by part as numbers, 10 beats 9, so the result is 1.
            Assert.Equal(1, Utility.CompareWebServiceVer("6.10.0.0", "6.9.0.0"));
            // The fourth parts are compared as numbers, 1 against 10, so the result is -1. A text
            // comparison would give the opposite order.
            Assert.Equal(-1, Utility.CompareWebServiceVer("6.8.1.6", "6.8.1.10"));
            Assert.Equal(0, Utility.CompareWebServiceVer("6.9.0.1", "6.9.0.1"));
        }

        [Fact]
        public void TranslateFindsTheKeyText()
        {
            Assert.Equal(StringResources.err_maxUser, new TranslateExtension { Text = "err_maxUser" }.ProvideValue(null));
            // If the resource text were the key itself, the assertion above would pass even if no
            // lookup happened. This check rules that out.
            Assert.NotEqual("err_maxUser", StringResources.err_maxUser);
        }

        [Fact]
        public void StartShowsLoginPageAndSettings()
        {
            using (var app = new AppDriver().PointAtService())
            {
                var screen = app.Start();
                Assert.Contains("Page: Login_Page", screen);
                Assert.Contains("Entry UserID", screen);
                Assert.Contains("Page: Setting_Page", app.Do("toolbar Settings"));
            }
        }

        [Fact]
        public void SavedServerIsUsedAndKept()
        {
            // The driver starts out pointed at the port from ClosedPort, so no company list can be
            // loaded until the real port is saved.
            using (var app = new AppDriver().PointAtService(AppDriver.ClosedPort()))
            {
                // The company picker starts with no selection and an empty list.
                Assert.Contains("MyPicker picker: \"\" of []", app.Start());
                // An alert is waiting at start and must be answered before the toolbar can be
                // reached.
                app.Do("answer OK", "toolbar Settings", "type PortEditor " + app.Port);
                var screen = app.Do("tap Save");
                Assert.Contains("Page: Login_Page", screen);
                // Saving the real port reloads the three sample companies onto the login page.
                Assert.Contains("[Sample Company Inc. | Sample Company Ltd. | Sample Company USA]", screen);
                app.Stop();
                // After a stop and a fresh start, the list loads again without retyping the port,
                // which shows that the port setting was kept.
                Assert.Contains("of [Sample Company Inc. |", app.Start());
            }
        }

        [Fact]
        public void APortThatIsNotAWholeNumberIsNotSaved()
        {
            using (var app = new AppDriver().PointAtService())
            {
                app.Start();
                // 80.85 is not a whole number, so saving it is refused with the error alert and
                // the settings page stays open.
                var screen = app.Do("toolbar Settings", "type PortEditor 80.85", "tap Save");
                Assert.Contains("Alert: \"" + StringResources.prompt_error + "\"", screen);
                Assert.Contains("Page: Setting_Page", screen);
            }
        }

        [Fact]
        public void LoginEndsInTheLicenceRefusal()
        {
            using (var app = new AppDriver().PointAtService())
            {
                app.Start();
                // Filling in both fields brings up the licence refusal even though the login
                // button was never tapped.
                Assert.Contains(StringResources.err_maxUser, app.Do("pick picker 0", "type UserID admin", "type UserPW admin"));
                Assert.Contains(StringResources.err_DemoLimit, app.Do("answer OK", "pick picker 2", "tap LoginButton"));
                // Neither refused attempt leaves a row in the Sessions table.
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM Sessions"));
            }
        }

        [Fact]
        public void LoginWithAnEmptyFieldIsRefused()
        {
            using (var app = new AppDriver().PointAtService())
            {
                app.Start();
                Assert.Contains(StringResources.err_login_emptyEntry, app.Do("type UserID admin", "tap LoginButton"));
            }
        }

        [Fact]
        public void LoginWithoutACompanyIsRefused()
        {
            using (var app = new AppDriver().PointAtService(AppDriver.ClosedPort()))
            {
                app.Start();
                // With no company list loaded, both fields can be filled and the login is still
                // refused as an empty entry.
                Assert.Contains(StringResources.err_login_emptyEntry, app.Do("answer OK", "type UserID admin", "type UserPW admin"));
            }
        }

        [Fact]
        public void LiveSessionIsOverriddenThenRefused()
        {
            using (var app = new AppDriver().PointAtService())
            {
                // A session row for ADMIN already exists before the login starts.
                app.AddSession("ADMIN");
                app.Start();
                var screen = app.Do("type UserID admin", "type UserPW admin");
                Assert.Contains("Alert:", screen);
                // The first alert is some other question, not the licence refusal; the refusal
                // only comes after the answer below.
                Assert.DoesNotContain(StringResources.err_maxUser, screen);
                Assert.Contains(StringResources.err_maxUser, app.Do("answer " + StringResources.prompt_yes));
                // The count is zero, so the ADMIN row added above is gone once the refusal is
                // shown.
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM Sessions"));
            }
        }

        [Fact]
        public void HomeShowsTheUsersRightsAndLogsOut()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("SALES1"))
            {
                var screen = app.Start();
                Assert.Contains("Navigation: HomePage", screen);
                // The newline right after the label shows that no "[disabled]" marker follows, so
                // this user can use Sales.
                Assert.Contains("CustButton salesButton: \"Sales\"\n", screen);
                Assert.Contains("CustButton dunningButton: \"Dunning\" [disabled]", screen);
                // After switching to tab 0, the same Sales button is shown as disabled.
                Assert.Contains("CustButton salesButton: \"Sales\" [disabled]", app.Do("tab 0"));
                app.Do("toolbar Logout");
                Assert.Contains("Page: Login_Page", app.Do("answer " + StringResources.prompt_yes));
                // Confirming the logout also removes the user's session row.
                Assert.Equal(0L, app.Query("SELECT COUNT(*) FROM Sessions"));
            }
        }

        [Fact]
        public void UnknownSessionKeyLogsOut()
        {
            // The key given matches no row in Sessions, so starting the app reports the session as
            // lost.
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN", key: "not-a-session"))
            {
                var screen = app.Start();
                Assert.Contains(StringResources.err_session_lost, screen);
                Assert.Contains("Navigation: Login_Page", app.Do("answer OK"));
            }
        }
    }
}
