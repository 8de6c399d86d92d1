using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace MySQLGlance.Tests
{
    /// <summary>The main form as Program builds it, on the test server, under a display (Xvfb on CI).</summary>
    public class MainFormTests
    {
        [Fact]
        public void SamplingFillsTheLiveViewsAndShowGoesToHistory()
        {
            using (var other = Server.Open())
            using (var form = Program.CreateMainForm(Server.ConnectionString, Path.GetTempFileName()))
            {
                Server.Execute(other, "select 1");
                DateTime firstTick = DateTime.Now;
                form.Show();
                Server.Execute(other, "select count(*) from information_schema.tables");
                Thread.Sleep(1100);
                form.SampleNow();

                var grids = new[] { form.topGrid, form.waitsGrid, form.sessionsGrid, form.ashGrid };
                Assert.All(grids, grid => Assert.NotEqual(0, grid.Rows.Count));
                Assert.Matches(@"^TPS [\d.]+ .*Threads connected [1-9]", form.loadLabel.Text);

                var liveTables = grids.Select(grid => grid.DataSource).ToArray();
                form.timePicker.Value = firstTick.AddHours(-1);
                form.showButton.PerformClick();
                Assert.StartsWith("No snapshot lies within 30 s", form.statusLabel.Text);
                Assert.Equal(liveTables, grids.Select(grid => grid.DataSource));

                form.timePicker.Value = firstTick;
                form.showButton.PerformClick();
                Assert.StartsWith("History at", form.statusLabel.Text);
                foreach (var grid in new[] { form.topGrid, form.sessionsGrid, form.ashGrid })
                {
                    Assert.NotSame(liveTables[Array.IndexOf(grids, grid)], grid.DataSource);
                    Assert.NotEqual(0, grid.Rows.Count);
                }
            }
        }
    }
}
