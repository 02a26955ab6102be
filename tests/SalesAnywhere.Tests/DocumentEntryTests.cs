// Issue 6: entering and posting a document on the phone (CustomerItem) and viewing, sharing and printing it.
using System;
using System.IO;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class DocumentEntryTests
    {
        [Fact]
        public void Explore()
        {
            using (var app = new AppDriver().PointAtService().LoggedIn("ADMIN"))
            {
                var log = new StringWriter();
                app.Log = s => { log.WriteLine(s); File.WriteAllText("/tmp/i6/explore.log", log.ToString()); };
                log.WriteLine(app.Start());
                foreach (var line in File.ReadAllLines("/tmp/i6/cmds.txt"))
                    if (line.StartsWith("sql ")) log.WriteLine("SQL " + line + " => " + app.Query(line.Substring(4)));
                    else if (line.StartsWith("files")) log.WriteLine(string.Join("\n", Directory.GetFiles(app.Folder, "*", SearchOption.AllDirectories)));
                    else if (line.Trim().Length > 0) app.Do(line);
                File.WriteAllText("/tmp/i6/explore.log", log.ToString());
            }
        }
    }
}
