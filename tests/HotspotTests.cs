/*
 * Runs the hotspot box against the netsh found in the stubs folder, which is put ahead of
 * everything on PATH. It checks the notices and that the name and password boxes are locked while
 * the hosted network is on. The finally block puts the original PATH back so later tests see it
 * unchanged.
 */
using System;
using System.IO;
using System.Windows.Forms;
using tgui.forms;
using Xunit;

namespace tests
{
    public class HotspotTests
    {
        [Fact]
        public void theHotspotBoxRunsNetshAndLocksItsBoxesWhileOn()
        {
            String path = Environment.GetEnvironmentVariable("PATH");
            // Four folders up from the folder of the test binaries.
            String stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            try
            {
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
                MainForm form = App.start();
                CheckBox hotspot = App.find<CheckBox>(form, "wifiHotspotCheckBox");
                App.find<TextBox>(form, "hotspotSsidTextBox").Text = "tg net";
                App.find<TextBox>(form, "hotspotPwdTextBox").Text = "secret123";

                hotspot.Checked = true;
                // The name with its space reaches the notice whole.
                Assert.Equal("Hosted network tg net started.", App.find<Label>(form, "notificationLowLabel").Text);
                Assert.False(App.find<TextBox>(form, "hotspotSsidTextBox").Enabled);
                Assert.False(App.find<TextBox>(form, "hotspotPwdTextBox").Enabled);

                hotspot.Checked = false;
                Assert.Equal("Hosted network stopped.", App.find<Label>(form, "notificationLowLabel").Text);
                // Turning the hotspot off unlocks the boxes again.
                Assert.True(App.find<TextBox>(form, "hotspotSsidTextBox").Enabled);

                // With PATH pointing nowhere, netsh cannot be started, and the failure goes to the
                // high notification instead of the low one.
                Environment.SetEnvironmentVariable("PATH", "/nonexistent");
                hotspot.Checked = true;
                Assert.Equal("Hotspot failed: netsh could not be started", App.find<Label>(form, "notificationHighLabel").Text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
