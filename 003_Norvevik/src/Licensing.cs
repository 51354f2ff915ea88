/*
 * Decides whether the program may run with the license key held in Program.Settings. ObtainLicense
 * first requires the license text URL to answer (CheckServerKillSwitch), then rejects a stored key
 * that is on the blacklist, and then loops between a key-entry dialog and Validate until a key
 * passes or the user cancels. Validate checks the signing token of the licensing DLL beside the
 * executable, the blacklist, and the external Validator's result together with the product id and
 * version it reports. The blacklist is a static dictionary filled by GetBlackListedLicenses, so
 * the checks only see entries loaded before they run.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Norvevik.CustomControl;
using Norvevik.Forms;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Reflection;

using cylerelLicensing;

namespace Norvevik
{
	public sealed class Licensing
	{
		public enum LicenseTextCheckResult
		{
			Ok,
			NoInternet,
			NoLicense
		};

		/// <summary>
		/// Only the product id is compared in the code here, against the value the validator
		/// reports.
		/// </summary>
		public Licensing(int productId, byte productVersion1, byte productVersion2, byte productVersion3, byte productVersion4)
		{
			m_productId = productId;
			m_productVersion1 = productVersion1;
			m_productVersion2 = productVersion2;
			m_productVersion3 = productVersion3;
			m_productVersion4 = productVersion4;
		}

		/// <summary>
		/// Returns NoLicense when the server check fails or the user cancels the dialog,
		/// BlackListed when the stored key is on the blacklist, and Ok once a key validates. Every
		/// failure is shown to the user in a dialog before this returns.
		/// </summary>
		public LicensingResult ObtainLicense()
		{
            if (CheckServerKillSwitch() != LicenseTextCheckResult.Ok)
            {
                return LicensingResult.NoLicense;
            }

            if (Program.Settings.LicenseKey != "" && BlackList.Keys.Contains(Program.Settings.LicenseKey))
            {
                ConfirmWindow confirmWindow = new ConfirmWindow(BlackList[Program.Settings.LicenseKey], ConfirmWindow.ConfirmWindowButtons.OK);
                confirmWindow.Size = new System.Drawing.Size(300, 100);
                DropShadowForm form = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
                form.ShowDialog();

                return LicensingResult.BlackListed;
            }

			LicensingResult licensingResult = LicensingResult.NoLicense;

			LicenseControl licenseControl = null;

			// When a key is already stored, it is validated on the first pass without showing a
			// dialog. If the dialog closes with a result that is neither OK nor Cancel, licenseKey
			// stays empty and the next pass shows the dialog again.
			while (licensingResult != LicensingResult.Ok)
			{
				var licenseKey = Program.Settings.LicenseKey;
				if (licenseKey == "")
				{
					if (licenseControl == null)
					{
						licenseControl = new LicenseControl();
					}
					// The same control is reused on every pass, but its key is reset so that a
					// rejected key is not shown again.
					licenseControl.LicenseKey = "";
					licenseControl.Size = new System.Drawing.Size(340, 100);
					DropShadowForm licenseForm = new DropShadowForm(DropShadowForm.MessageType.Serial, licenseControl, "ライセンス");
					var licenseDialogResult = licenseForm.ShowDialog();
					if (licenseDialogResult == DialogResult.Cancel)
					{
						return LicensingResult.NoLicense;
					}
					if (licenseDialogResult == DialogResult.OK)
					{
						licenseKey = licenseControl.LicenseKey;
					}
				}
				if (licenseKey != "")
				{
					string errorText = "";
					licensingResult = Validate(licenseKey, out errorText);
					if (licensingResult != LicensingResult.Ok)
					{
						// Clearing the stored key makes the next pass show the entry dialog
						// instead of validating the same key again.
						Program.Settings.LicenseKey = "";
                        var message = "有効なライセンスではありませんでした。";
                        // A result that has no case below, such as BlackListed, keeps the generic
                        // message.
                        switch (licensingResult)
						{
							case LicensingResult.NoLicense:
								message = "ライセンスの検証に失敗\u3000-\u3000ライセンスキーが利用可能ではありません。";
								break;
							case LicensingResult.RevokedLicense:
								message = "ライセンスの検証に失敗\u3000-\u3000tsugi licensing DLLが改ざんされています。";
								break;
							case LicensingResult.InvalidMacOrHashError:
							case LicensingResult.InvalidFormat:
							case LicensingResult.InvalidUserId:
								message = "ライセンスの検証に失敗\u3000-\u3000ライセンスキーが正しい形式ではありません。ライセンスキーを正しい形式で入力してください。";
								break;
							case LicensingResult.InvalidProductId:
								message = "ライセンスの検証に失敗\u3000–\u3000このライセンスキーはDSP Animeには有効ではありません。正しいKumo製品のライセンスキーを入力していることを確認してください。";
								break;
							case LicensingResult.InvalidVersion:
								message = "ライセンスの検証に失敗\u3000–\u3000このライセンスキーは、DSP Animeの現在のバージョンでは無効です。";
								break;

							default: break;
						}
						ConfirmWindow confirmWindow = new ConfirmWindow(message, ConfirmWindow.ConfirmWindowButtons.OK);
						confirmWindow.Size = new System.Drawing.Size(300, 100);
						DropShadowForm form = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
						form.ShowDialog();
						// A typed key that is on the blacklist ends the loop with NoLicense. Every
						// other failure shows the dialog again.
						if (licensingResult == LicensingResult.BlackListed)
						{
							return LicensingResult.NoLicense;
						}
					}
					else
					{
						// This only changes the in-memory settings; the key reaches the registry
						// when Settings.Write is called.
						if (Program.Settings.LicenseKey != licenseKey)
						{
                            Program.Settings.LicenseKey = licenseKey;
						}
					}
				}
			}
			return licensingResult;
		}

		/// <summary>
		/// The checks run in a fixed order: empty key, DLL token, blacklist, and then the external
		/// validator. errorText is filled only for a blacklisted key.
		/// </summary>
		public LicensingResult Validate(string licenseKey, out string errorText)
		{
			errorText = "";
			if (licenseKey == null || licenseKey == "")
			{
				return LicensingResult.NoLicense;
			}
			else if (CheckAssemblyPublicToken() == false)
			{
				return LicensingResult.RevokedLicense;
			}
			else if (BlackList.Keys.Contains(licenseKey) == true)
			{
				errorText = BlackList[licenseKey];
				return LicensingResult.BlackListed;
			}
			else
			{
				// The validator fills info through the ref parameter. Its field A must equal the
				// product id given to the constructor, and its field B must be at least 1.
				var info = new X();
				Validator validator = new Validator();
				var result = validator.Validate(licenseKey, ref info);
				if (result != LicensingResult.Ok)
				{
					return result;
				}
				else
				{
					if (m_productId != info.A)
					{
						return LicensingResult.InvalidProductId;
					}
					if (info.B < 1)
					{
						return LicensingResult.InvalidVersion;
					}
					else
					{
						return LicensingResult.Ok;
					}
				}
			}
		}

		private bool CheckAssemblyPublicToken()
		{
			// The DLL is loaded from the directory of the executing assembly, and its token, as
			// lowercase hex, must equal the fixed constant. An unsigned DLL yields an empty token,
			// which never matches. A missing file throws out of Validate instead of returning a
			// result.
			string publicKeyToken = GetAssemblyPublicKeyToken(Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cylerelLicensing.dll")));
			return "ac6b32dedf84d540".Equals(publicKeyToken);
		}

		public static string GetAssemblyPublicKeyToken(Assembly assembly)
		{
			if (assembly == null) throw new ArgumentNullException("assembly");

			byte[] tokenBytes = assembly.GetName().GetPublicKeyToken();
			if (tokenBytes == null || tokenBytes.Length == 0)
				return "";

			// Each byte becomes two lowercase hex digits and the pieces are concatenated; for
			// example, bytes 0x0A and 0xFF give "0aff".
			return tokenBytes.Select(x => x.ToString("x2")).Aggregate((x, y) => x + y);
		}

		public static Dictionary<string, string> BlackList
		{
			get
			{
				return m_blackList;
			}
		}
		/// <summary>
		/// Shared by all instances. Each key is a license key and each value is the message shown
		/// when that key is rejected.
		/// </summary>
		static private Dictionary<string, string> m_blackList = new Dictionary<string, string>();
        private const string URL_LICENSE_TEXT = "http://www.kumo-studio.example/Licenses/DSPAnime1.3.txt";
        private const string URL_BLACKLIST_TEXT = "http://www.kumo-studio.example/Licenses/DSPAnimeBL.txt";
        /// <summary>
        /// Reports whether any network connection is up, not whether the server can be reached.
        /// </summary>
        static private bool IsConnectedToInternet() {
			return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
		}

        static private HttpWebRequest GetHttpWebRequest(string url) {
            return (HttpWebRequest)WebRequest.Create(url);
        }

        /// <summary>
        /// Returns false when no network is up or when downloading or parsing fails. Entries added
        /// before a failure stay in the dictionary. Dictionary.Add throws on a key that is already
        /// present, so a repeated key, or a second call, ends the load with false.
        /// </summary>
        public static bool GetBlackListedLicenses()
		{
			if (IsConnectedToInternet()) {
                try
                {
                    using (var response = (HttpWebResponse)GetHttpWebRequest(Licensing.URL_BLACKLIST_TEXT).GetResponse())
                    using (Stream dataStream = response.GetResponseStream())
                    {
                        System.IO.StreamReader reader = new System.IO.StreamReader(dataStream);
                        string line = "";

                        while ((line = reader.ReadLine()) != null)
                        {
                            // Only the first comma splits the line. For example, ABC,"Sold twice"
                            // gives the key ABC and the value Sold twice. A line without a comma
                            // is skipped.
                            var index = line.IndexOf(",");
                            if (index != -1)
                            {
                                var key = line.Substring(0, index);
                                // Only the double quotes at both ends are trimmed. The key is not
                                // trimmed at all, so spaces around it stay part of it.
                                var value = line.Substring(index + 1).Trim(new char[] { '"' });
                                m_blackList.Add(key, value);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only checks that the license text URL answers with a success status, because GetResponse
		/// throws on an error status. The content is never read. A warning dialog is shown in both
		/// failure cases, so callers don't need to show their own.
		/// </summary>
		public static LicenseTextCheckResult CheckServerKillSwitch()
		{
			if (IsConnectedToInternet())
			{
				try
				{
					// The empty using block disposes the response at once; only its success
					// matters.
					using (var response = (HttpWebResponse)GetHttpWebRequest(URL_LICENSE_TEXT).GetResponse())
					{
					}
				}
				catch (Exception)
				{
					ConfirmWindow confirmWindow = new ConfirmWindow(
						"ライセンスサーバーはライセンスキーを検証できませんでした。" + Environment.NewLine +
						"サーバーのメンテナンスが原因である可能性があります。" + Environment.NewLine +
						"もう一度やり直して問題が解決しない場合は、licensing @kumo-studio.exampleにお問合せください。",
						ConfirmWindow.ConfirmWindowButtons.OK);
					confirmWindow.Size = new System.Drawing.Size(300, 100);
					DropShadowForm form = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
					form.ShowDialog();
					return LicenseTextCheckResult.NoLicense;
				}
				return LicenseTextCheckResult.Ok;
			}
            else
            {
			    ConfirmWindow confirmWindow = new ConfirmWindow("ライセンスサーバーに接続できませんでした。インターネットに接続していることを確認してください。", ConfirmWindow.ConfirmWindowButtons.OK);
			    confirmWindow.Size = new System.Drawing.Size(300, 100);
			    DropShadowForm form = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
			    form.ShowDialog();
                return LicenseTextCheckResult.NoInternet;
            }
		}

		private int m_productId;
		private int m_productVersion1;
		private int m_productVersion2;
		private int m_productVersion3;
		private int m_productVersion4;

	}
}
