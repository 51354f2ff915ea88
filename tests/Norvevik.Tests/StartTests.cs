using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using cylerelLicensing;
using Norvevik.Managing;
using Xunit;

namespace Norvevik.Tests
{
    /// <summary>
    /// The start: the main form's load and first frame, the licence refusal, the banner.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Program.Engine.Stop() sits in finally so that a failed assertion does not leave the
        /// engine running into later tests in the same process.
        /// </summary>
        [Fact]
        public void MainFormLoadsTheAddOnCategoriesAndDrawsTheFirstFrame()
        {
            using (MainForm form = TestSupport.LoadedMainForm())
            {
                try
                {
                    var categories = TestSupport.Field<CategoryManager>(form, "m_categoryManager");
                    Assert.Equal(5, categories.GetDisplayingCategoryImages().Count);
                    Assert.Equal(new Size(1024, 640), form.Size);

                    // The frame pushed through UpdateLayeredWindow is the window's picture: opaque on
                    // the workspace, and the second category's image in the second category slot.
                    var frame = (Bitmap)form.BackgroundImage;
                    // The point (600, 30) is expected to lie on the workspace, where the pushed
                    // frame must be fully opaque (alpha 255).
                    Assert.Equal(255, frame.GetPixel(600, 30).A);
                    var slot2 = (Bitmap)categories.GetDisplayingCategoryImages()[1].Normal;
                    // Index 1 is the second category. The centre pixel of its Normal image must
                    // show up at (120, 180), which is taken to lie inside the second slot.
                    Assert.Equal(slot2.GetPixel(slot2.Width / 2, slot2.Height / 2), frame.GetPixel(120, 180));
                }
                finally
                {
                    Program.Engine.Stop();
                }
            }
        }

        [Fact]
        public void ObtainLicenseRefusesWithItsMessageWhenTheServerCantBeReached()
        {
            var shown = new List<string>();
            // Answering collects every message shown during the call into shown. Exactly one
            // message is expected, and it must contain the server text.
            Assert.Equal(LicensingResult.NoLicense, TestSupport.Answering(() => Program.Licensing.ObtainLicense(), shown));
            Assert.Single(shown);
            Assert.Contains("ライセンスサーバー", shown[0]);
        }

        [Fact]
        public void ValidateRefusesEmptyRandomAndBlacklistedKeys()
        {
            string error;
            // An empty key gives NoLicense, not RevokedLicense, unlike the two keys below.
            Assert.Equal(LicensingResult.NoLicense, Program.Licensing.Validate("", out error));
            // The stand-in licence library does not carry the maker's signing token.
            Assert.Equal(LicensingResult.RevokedLicense, Program.Licensing.Validate("A1B2-C3D4-E5F6-G7H8", out error));
            // BlackList is reached through the type, so this entry is shared state. Nothing in
            // this test removes it.
            Licensing.BlackList["BLACK-LISTED-KEY"] = "revoked";
            Assert.Equal(LicensingResult.RevokedLicense, Program.Licensing.Validate("BLACK-LISTED-KEY", out error));
        }

        [Fact]
        public void ABannerLeftAsTheNextBannerIsShownAtTheNextStart()
        {
            // A fresh directory per run keeps an earlier run's NextBanner.png out. The finally
            // block restores XDG_CONFIG_HOME and deletes the directory.
            string config = Path.Combine(Path.GetTempPath(), "norvevik-banner-" + Guid.NewGuid().ToString("N"));
            string before = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                var first = new BannerManager();
                // The .invalid domain never resolves, so Init has to fall back to the embedded
                // 400x200 splash banner named here.
                first.Init("http://banner.invalid/b.png", "http://banner.invalid/b.txt", "Resources.SplashScreenArt.splashbanner_001.png", "link");
                Assert.Equal(new Size(400, 200), first.BannerBitmap.Size);
                first.GetNextBanner();
                using (var next = new Bitmap(3, 2))
                {
                    next.SetPixel(1, 1, Color.Blue);
                    // Bitmap.Save does not create folders, so Cylerel/DSP Anime must already exist
                    // under config by this point.
                    next.Save(Path.Combine(config, "Cylerel", "DSP Anime", "NextBanner.png"));
                }
                first.Close();

                var second = new BannerManager();
                second.Init("http://banner.invalid/b.png", "http://banner.invalid/b.txt", "Resources.SplashScreenArt.splashbanner_001.png", "link");
                // A 3x2 size and a blue pixel at (1, 1) show that the second start took the saved
                // file, not the embedded art.
                Assert.Equal(new Size(3, 2), second.BannerBitmap.Size);
                Assert.Equal(Color.Blue.ToArgb(), second.BannerBitmap.GetPixel(1, 1).ToArgb());
                second.BannerBitmap.Dispose();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", before);
                Directory.Delete(config, true);
            }
        }
    }
}
