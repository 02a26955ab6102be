// Issue 7: tablet POS sale, stock inquiry, printer setup and receipt printing.
using System.IO;
using SalesAnywhere.Model.Functional;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class PosExplore
    {
        [Fact]
        public void Explore()
        {
            var lines = File.ReadAllLines("/tmp/i7/cmds.txt");
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN").WithPosSettings())
            {
                var log = new System.Text.StringBuilder();
                app.Log = s => { log.Append(s).Append("\n"); File.WriteAllText("/tmp/i7/out.txt", log.ToString()); };
                log.Append(app.Start(true));
                foreach (var l in lines) if (l.Trim().Length > 0 && !l.StartsWith("#")) app.Do(l);
                File.WriteAllText("/tmp/i7/out.txt", log.ToString());
                app.Stop();
                System.Diagnostics.Process.Start("cp", "-r " + app.Folder + " /tmp/i7/data").WaitForExit();
            }
        }
    }
}
