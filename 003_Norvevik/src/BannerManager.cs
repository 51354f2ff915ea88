/*
 * Keeps a banner image and the link that goes with it, loading the cached copies from a per-user
 * application-data folder, or falling back to an embedded resource and a default link when no
 * cache exists. Init must run first, because it fixes the four file paths and loads the current
 * banner. GetNextBanner downloads a replacement image and link into separate "next" files and
 * leaves the ones in use alone. Close then moves those next files over the current ones, so a
 * downloaded banner first appears on the following start.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;

namespace Norvevik
{
	class BannerManager
	{
		class InternetCS
		{
			/// <summary>
			/// This only reports that some network interface is up. A server can still be
			/// unreachable, and GetNextBanner handles that case by catching the failed request.
			/// </summary>
			public static bool IsConnectedToInternet()
			{
				return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
			}
		}

		public Bitmap BannerBitmap
		{
			get { return m_bannerBitmap; }
		}
		public string BannerLink
		{
			get { return m_bannerLink; }
		}
		public void Init(string bannerURL, string bannerLinkURL, string defaultBannerResource, string defaultBannerLink)
		{
			m_bannerURL = bannerURL;
			m_bannerLinkURL = bannerLinkURL;
			m_defaultBannerResource = defaultBannerResource;
			m_defaultBannerLink = defaultBannerLink;

			// Both folders are created here when missing, so that GetNextBanner can later create
			// its files in them without checking.
			var appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cylerel");
			var cylerelPath = Path.Combine(appDataPath, "DSP Anime");
			if (!Directory.Exists(appDataPath))
			{
				Directory.CreateDirectory(appDataPath);
			}
			if (!Directory.Exists(cylerelPath))
			{
				Directory.CreateDirectory(cylerelPath);
			}
			m_bannerPath = cylerelPath + Path.DirectorySeparatorChar + "Banner.png";
			m_bannerLinkPath = cylerelPath + Path.DirectorySeparatorChar + "BannerLink.txt";

			m_newBannerPath = cylerelPath + Path.DirectorySeparatorChar + "NextBanner.png";
			m_newBannerLinkPath = cylerelPath + Path.DirectorySeparatorChar + "NextBannerLink.txt";

			// A Bitmap built from a file path keeps that file open until it is disposed, which is
			// why Close disposes m_bannerBitmap before deleting Banner.png.
			if (File.Exists(m_bannerPath))
			{
				m_bannerBitmap = new Bitmap(m_bannerPath);
			}
			else
			{
				// The resource name is looked up in MainForm's assembly, qualified by MainForm's
				// namespace.
				var type = typeof(MainForm);
				m_bannerBitmap = new Bitmap(type, m_defaultBannerResource);
			}
			if (File.Exists(m_bannerLinkPath))
			{
				m_bannerLink = File.ReadAllText(m_bannerLinkPath);
			}
			else
			{
				m_bannerLink = m_defaultBannerLink;
			}
		}

		/// <summary>
		/// Each pair is replaced only when its "next" file exists. Any IO error is swallowed and
		/// leaves whatever state was reached; for example, the image may be replaced while the link
		/// is not.
		/// </summary>
		public void Close()
		{
			try
			{
				if (File.Exists(m_newBannerPath))
				{
					if (File.Exists(m_bannerPath))
					{
						m_bannerBitmap.Dispose();
						File.Delete(m_bannerPath);
					}
					File.Move(m_newBannerPath, m_bannerPath);
				}
				if (File.Exists(m_newBannerLinkPath))
				{
					if (File.Exists(m_bannerLinkPath))
					{
						File.Delete(m_bannerLinkPath);
					}
					File.Move(m_newBannerLinkPath, m_bannerLinkPath);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The link is requested only after the image has been saved. If the link download fails,
		/// the new image is kept without a new link, and Close then pairs it with the old link
		/// text.
		/// </summary>
		public void GetNextBanner()
		{
			if (InternetCS.IsConnectedToInternet())
			{
				try
				{
					var response = (HttpWebResponse)WebRequest.Create(m_bannerURL).GetResponse();
					var image = Image.FromStream(response.GetResponseStream());
					image.Save(m_newBannerPath);
					image.Dispose();
					response.Close();
					try
					{
						var response2 = (HttpWebResponse)WebRequest.Create(m_bannerLinkURL).GetResponse();
						var stream = response2.GetResponseStream();
						// The response body is copied byte for byte, and Init later reads it back
						// whole with File.ReadAllText as the link.
						Stream stream2 = File.Create(m_newBannerLinkPath);
						stream.CopyTo(stream2);
						stream2.Close();
						stream2.Dispose();
						response2.Close();
					}
					catch
					{
					}
				}
				catch
				{
				}
			}
		}

		private string m_bannerURL = "";
		private string m_bannerLinkURL = "";
		private string m_defaultBannerResource = "";
		private string m_defaultBannerLink = "";
		private string m_bannerPath = "";
		private string m_bannerLinkPath = "";
		private string m_newBannerPath = "";
		private string m_newBannerLinkPath = "";
		private string m_bannerLink = "";
		private Bitmap m_bannerBitmap;

	}
}
