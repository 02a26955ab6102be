using System;
using System.IO;
using Xunit;

namespace SalesAnywhere.Tests
{
    public class PaymentTests
    {
        [Fact]
        public void Explore()
        {
            var cmds = File.ReadAllLines("/tmp/i10/cmds.txt");
            using (var app = new AppDriver().PointAtService())
            {
                if (cmds[0].Contains("trial")) { app.Start(); app.Stop(); }
                app.LoggedIn(cmds[0].Split(' ')[1]);
                var log = new System.Text.StringBuilder();
                app.Log = s => { log.AppendLine(s); File.WriteAllText("/tmp/i10/out.txt", log.ToString()); };
                OpenOrderAndShipment(app);
                log.AppendLine(app.Start(cmds[0].StartsWith("tablet")));
                foreach (var c in cmds) if (c.StartsWith("stripe ")) Stripe.StripeStandIn.NextConfirmStatus = c.Substring(7); else if (c != cmds[0]) app.Do(c);
                File.WriteAllText("/tmp/i10/out.txt", log.ToString());
                foreach (var f in Directory.GetFiles(app.DataDir, "*.log")) File.Copy(f, "/tmp/i10/" + Path.GetFileName(f), true);
            }
        }

        /// <summary>An open order ORD0009001 of Northwind and its shipment SHI0009001, not invoiced (copies of the seeded ones).</summary>
        static void OpenOrderAndShipment(AppDriver app)
        {
            app.Query("CREATE TEMP TABLE d AS SELECT * FROM OEDocs WHERE cmpName = 'SAMINC' AND DocNo IN ('ORD0001001', 'SHI0001001');" +
                "CREATE TEMP TABLE l AS SELECT * FROM OELines WHERE cmpName = 'SAMINC' AND DocNo IN ('ORD0001001', 'SHI0001001');" +
                "UPDATE d SET DocNo = replace(DocNo, '1001', '9001'), ORDNUMBER = 'ORD0009001', COMPLETED = 0; UPDATE l SET DocNo = replace(DocNo, '1001', '9001');" +
                "INSERT INTO OEDocs SELECT * FROM d; INSERT INTO OELines SELECT * FROM l");
        }
    }
}
