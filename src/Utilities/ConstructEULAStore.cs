/*
 * Keeps a record of EULA acceptance in an encrypted, authenticated file under the user's profile
 * folder, and shows a modal dialog where the user accepts or declines. EnsureKeys must create the
 * AES and HMAC key files before anything can be written. SaveEncryptedAcceptance calls it itself,
 * while ReadEncryptedAcceptance loads the keys directly. The saved file holds the IV, the AES
 * ciphertext and a 32-byte HMAC-SHA256 tag over both, and reading checks that tag before
 * decrypting. UserAcceptedEULA wraps the read and turns any failure into false, and ShowEULADialog
 * returns true only when the accept button is clicked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using BellaNex.UIUX;

namespace BellaNex.Utilities
{
    public static class EULAStore
    {
        /// <summary>
        /// Root folder under the user's profile; every key and data path below is built from it, so
        /// keys and record are per user.
        /// </summary>
        private static readonly string BaseDir  = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            ".melvofen"
        );
        private static readonly string KeysDir  = Path.Combine(BaseDir, "secure", "keys");
        private static readonly string KeyFile  = Path.Combine(KeysDir, "aes.key");
        private static readonly string HmacFile = Path.Combine(KeysDir, "hmac.key");
        /// <summary>
        /// The acceptance record sits in the same folder as the two key files it depends on.
        /// </summary>
        private static readonly string EULAFile = Path.Combine(KeysDir, "eula.bin");

        public static void EnsureKeys()
        {
            // Both folders are created in one step when the root folder is missing.
            if (!Directory.Exists(BaseDir)) { Directory.CreateDirectory(BaseDir); Directory.CreateDirectory(KeysDir); }
            // Each key is 32 random bytes, generated only when its file is absent, so existing
            // keys are kept and earlier records stay readable; storage and later loading both go
            // through CrossPlatformKeyProtector.
            if (!File.Exists(KeyFile))  { CrossPlatformKeyProtector.SaveProtectedKey(KeyFile, CreateRandomBytes(32)); }
            if (!File.Exists(HmacFile)) { CrossPlatformKeyProtector.SaveProtectedKey(HmacFile, CreateRandomBytes(32)); }
        }

        public static bool UserAcceptedEULA()
        {
            try
            {
                // A missing, too-short or tag-mismatched file makes ReadEncryptedAcceptance return
                // null, which never equals the literal, so those cases give false; exceptions from
                // key loading or decryption land in the catch and also give false.
                string content = ReadEncryptedAcceptance();
                return content == "";
            }
            catch
            {
                return false;
            }
        }

        public static void SaveEncryptedAcceptance(string plainText)
        {
            EnsureKeys();
            byte[] key  = LoadKeyBytes();
            byte[] hmac = LoadHmacBytes();
            using Aes aes = Aes.Create();
            // A 32-byte key selects AES-256, and Aes.Create defaults to CBC with PKCS7 padding, so
            // the ciphertext length is a multiple of 16 bytes.
            aes.Key = key;
            // A fresh random IV on every save makes the same text produce different ciphertext
            // each time.
            aes.GenerateIV();

            using var encryptor = aes.CreateEncryptor();
            using var ms = new MemoryStream();
            // The IV goes first, unencrypted, because ReadEncryptedAcceptance takes the first 16
            // bytes of the ciphertext part as the IV.
            ms.Write(aes.IV, 0, aes.IV.Length);
            // Disposing the CryptoStream at the end of this block flushes the final padded block,
            // so ms.ToArray must run after it or the last block would be lost.
            using (var csEncrypt = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            using (var sw = new StreamWriter(csEncrypt, System.Text.Encoding.UTF8))
            {
                sw.Write(plainText);
            }

            byte[] cipherData = ms.ToArray();
            using var hMac   = new System.Security.Cryptography.HMACSHA256(hmac);
            // The tag covers IV plus ciphertext, so a changed IV is caught as well; a text that
            // pads to one 16-byte block gives 16 + 16 + 32 = 64 bytes on disk.
            byte[] tag       = hMac.ComputeHash(cipherData);

            // FileMode.Create replaces any earlier record instead of appending to it.
            using var fs = new FileStream(EULAFile, FileMode.Create, FileAccess.Write);
            fs.Write(cipherData, 0, cipherData.Length);
            fs.Write(tag,        0, tag.Length);
        }

        public static string ReadEncryptedAcceptance()
        {
            if (!File.Exists(EULAFile)) return null;

            byte[] key  = LoadKeyBytes();
            byte[] hmac = LoadHmacBytes();
            byte[] data = File.ReadAllBytes(EULAFile);
            // Anything shorter cannot even hold the 32-byte tag.
            if (data.Length < 32) return null;

            // The tag is the last 32 bytes and everything before it is IV plus ciphertext; for a
            // 64-byte file macOffset is 32, cipherData is bytes 0–31 and the tag is bytes 32–63.
            int macOffset      = data.Length - 32;
            int cipherLength   = macOffset;
            byte[] cipherData  = new byte[cipherLength];
            byte[] tagArray    = new byte[32];
            Array.Copy(data, 0,           cipherData, 0, cipherLength);
            Array.Copy(data, macOffset,   tagArray,   0, 32);

            using (var hMac = new System.Security.Cryptography.HMACSHA256(hmac))
            {
                byte[] computed = hMac.ComputeHash(cipherData);
                // The tag is checked before any decryption, so altered files or files made with
                // other keys return null without reaching the decryptor.
                if (!ConstantTimeEquals(tagArray, computed)) return null;
            }

            // 16 bytes is the AES block size, matching the IV written at the front by
            // SaveEncryptedAcceptance.
            byte[] iv = new byte[16];
            Array.Copy(cipherData, 0, iv, 0, iv.Length);

            using Aes aes = Aes.Create();
            aes.Key = key;
            aes.IV  = iv;

            using var decryptor = aes.CreateDecryptor();
            // The stream starts after the IV so only the ciphertext is decrypted.
            using var msDec      = new MemoryStream(cipherData, iv.Length, cipherData.Length - iv.Length);
            using var csDec      = new CryptoStream(msDec, decryptor, CryptoStreamMode.Read);
            using var sr         = new StreamReader(csDec, System.Text.Encoding.UTF8);
            // Decryption failures throw here rather than returning null; UserAcceptedEULA catches
            // them.
            return sr.ReadToEnd();
        }

        /// <summary>
        /// Keys are loaded again on every call; nothing is cached in this class.
        /// </summary>
        private static byte[] LoadKeyBytes()
            => CrossPlatformKeyProtector.LoadProtectedKey(KeyFile);

        private static byte[] LoadHmacBytes()
            => CrossPlatformKeyProtector.LoadProtectedKey(HmacFile);

        private static byte[] CreateRandomBytes(int length)
        {
            byte[] b = new byte[length];
            // A cryptographic random generator, so the keys are not predictable from earlier
            // output.
            using var rng = System.Security.Cryptography.RandomNumberGenerator.Create();
            rng.GetBytes(b);
            return b;
        }

        /// <summary>
        /// Every byte pair is XORed into diff, so the loop runs the full length wherever a mismatch
        /// is; only a length mismatch exits early. Example: {1,2} against {1,3} gives diff = 0 |
        /// (2^3) = 1, so false.
        /// </summary>
        private static bool ConstantTimeEquals(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++)
                diff |= a[i] ^ b[i];
            return diff == 0;
        }
        internal static bool ShowEULADialog()
        {
            var ui       = new EtoFormsUI();
            int dialogWidth   = 700, dialogHeight = 500;
            // With the sizes below, layoutHeight is (int)(0.95 × 500) = 475 and contentWidth is
            // 700 − 40 − 52 = 608.
            int layoutHeight  = (int)(0.95 * dialogHeight);
            float cornerRadius = 12f;
            int headerPadding = 26, sidePanelWidth = 40;
            float borderWidth = 2f;
            int contentWidth  = dialogWidth - sidePanelWidth - 2 * headerPadding;

            // Dialog setup
            var dialog = new Eto.Forms.Dialog<bool>
            {
                Title   = "End User License Agreement",
                Padding = new Eto.Drawing.Padding(0),
                Size    = new Eto.Drawing.Size(dialogWidth, dialogHeight),
                Resizable = false,
                MovableByWindowBackground   = true,
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                WindowStyle     = Eto.Forms.WindowStyle.None,
                Topmost         = true,
                ShowInTaskbar   = true,
                Location        = new Eto.Drawing.Point(
                                      (int)(Eto.Forms.Screen.PrimaryScreen.WorkingArea.Width/2  - dialogWidth/2),
                                      (int)(Eto.Forms.Screen.PrimaryScreen.WorkingArea.Height/2 - dialogHeight/2))
            };

            // Keyboard events: (ESC)
            dialog.KeyDown += (sender, e) =>
            {       
                // Escape behaves like Decline, closing with a false result.
                if (e.IsKeyDown(Eto.Forms.Keys.Escape)) 
                {
                    dialog.Result = false;
                    dialog.Close();
                }
            };

            // Background and side panels
            var backgroundPanel = new CustomPanel(dialogWidth, layoutHeight, cornerRadius);
            var sidePanel = new CustomPanel(sidePanelWidth, layoutHeight, borderWidth)
            {
                _NWCornerRadius     = cornerRadius,
                _SWCornerRadius     = cornerRadius,
                _BorderThickness    = borderWidth,
                _BackgroundColor    = UIConstants.Melvofen_Color_Neutral_Mix_3
            };

            // The EULA text panel
            var textArea = new Eto.Forms.RichTextArea()
            {
                Text            = CustomControls.StripSourceHighlightArtifacts(Properties.Resources.Intro_EULA),
                TextAlignment   = Eto.Forms.TextAlignment.Left,
                TextColor       = UIConstants.Melvofen_Color_Neutral_Highlight_1, 
                Font            = UIConstants.Melvofen_Font_Specialized_Monospace,
                Width           = dialogWidth - sidePanelWidth - 2 * headerPadding,
                Height          = (int)(0.55 * layoutHeight),
                ReadOnly        = true,
                BackgroundColor = Eto.Drawing.Colors.Transparent
            };

            // Close button
            var btnClose = new CustomButton(headerPadding, headerPadding, "X", cornerRadius)
            {
                _BackgroundColor  = UIConstants.Melvofen_Color_Neutral_Mix_2
            };

            // Canvas
            var footerLayout = new Eto.Forms.PixelLayout()
            {
                Width           = dialogWidth,
                Height          = layoutHeight,
                BackgroundColor = Eto.Drawing.Colors.Transparent
            };

            footerLayout.Add(backgroundPanel, 0, 0);
            footerLayout.Add(sidePanel, 0, 0);
            // The close button's x is the background panel's width minus the button's width and
            // one padding; its y is one padding from the top.
            footerLayout.Add(btnClose, backgroundPanel.Width - btnClose.Width - headerPadding, headerPadding);

            // Result must be set before Close because ShowModal returns whatever Result holds when
            // the dialog closes.
            btnClose.Click += (_, __) => { dialog.Result = false; dialog.Close(); };

            // "Decline" and "I Accept" buttons
            var btnDecline = new CustomButton(130, 25, "Decline", cornerRadius)
            {
                _Font             = UIConstants.Melvofen_Font_Primary_7_Button_Label,
                _TextColor        = UIConstants.Melvofen_Color_Neutral_Text_Light,
                _BackgroundColor  = UIConstants.Melvofen_Color_Neutral_Mix_2
            };

            var btnAccept = new CustomButton(130, 25, "I Accept", cornerRadius)
            {
                _Font             = UIConstants.Melvofen_Font_Primary_7_Button_Label,
                _TextColor        = UIConstants.Melvofen_Color_Neutral_Text_Light,
                _BackgroundColor  = UIConstants.Melvofen_Color_Blue_1
            };
            btnDecline.Click += (_, __) => { dialog.Result = false; dialog.Close(); };
            // This is the only handler that sets true, so acceptance needs this exact click.
            btnAccept.Click  += (_, __) => { dialog.Result = true;  dialog.Close(); };

            // Logo
            var logoBitmap = CustomControls.ByteArrayToBitmap(BellaNex.Properties.Resources.LOGO_Icon_1024x1024_png);

            // Text labels
            var lblTitle   = ui.CreateMultiLineText("Melvofen BETA Intro & EULA",         UIConstants.Melvofen_Font_Primary_7_Heading_Primary_Bold, UIConstants.Melvofen_Color_Neutral_Highlight_1, Eto.Forms.TextAlignment.Left);
            var lblVersion = ui.CreateMultiLineText("MelvofenPedestrianSim - Version 0.1", UIConstants.Melvofen_Font_Primary_7_Heading_Primary_Bold, UIConstants.Melvofen_Color_Neutral_Highlight_1, Eto.Forms.TextAlignment.Left);
            var lblLinkPrefix = ui.CreateMultiLineText("More information:",           UIConstants.Melvofen_Font_Primary_7_Body_Regular,         UIConstants.Melvofen_Color_Neutral_Highlight_2, Eto.Forms.TextAlignment.Left);
            var lblIntro   = ui.CreateMultiLineText("Please read the following agreement carefully before using this software.", UIConstants.Melvofen_Font_Specialized_Monospace, UIConstants.Melvofen_Color_Neutral_Highlight_1, Eto.Forms.TextAlignment.Left);
            // The intro label is 700 − 40 − 65 = 595 wide, a little narrower than the 608-pixel
            // content column.
            lblIntro.Width = dialogWidth - sidePanelWidth - (int)(2.5 * headerPadding);
            var lblCopyright = ui.CreateMultiLineText("All rights reserved.",         UIConstants.Melvofen_Font_Specialized_Monospace, UIConstants.Melvofen_Color_Neutral_Highlight_2, Eto.Forms.TextAlignment.Left);

            var lnkWebsite = new Eto.Forms.LinkButton()
            {
                Text      = "Website",
                TextColor = UIConstants.Melvofen_Color_Neutral_Highlight_2,
                Font      = UIConstants.Melvofen_Font_Primary_7_Body_Regular
            };
            lnkWebsite.Click += (_, __) => OpenWebsite();

            // Header: title, version and intro
            var headerLayout = new Eto.Forms.TableLayout();
            headerLayout.Padding = 0;
            headerLayout.Spacing = new Eto.Drawing.Size(0, 5);
            headerLayout.Width   = contentWidth;
            headerLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(lblTitle, false)   { ScaleWidth = true }));
            headerLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(lblVersion, false) { ScaleWidth = true }));
            headerLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(lblIntro, false)   { ScaleWidth = true }));
            // The trailing empty row with ScaleHeight takes any extra height, keeping the three
            // labels packed at the top.
            headerLayout.Rows.Add(new Eto.Forms.TableRow { ScaleHeight = true });

            // Buttons
            var buttonLayout = new Eto.Forms.TableLayout();
            buttonLayout.Padding = 0;
            buttonLayout.Spacing = new Eto.Drawing.Size(10, 0);
            buttonLayout.Width   = contentWidth;
            buttonLayout.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(btnDecline, false) { ScaleWidth = true },
                new Eto.Forms.TableCell(btnAccept, false)  { ScaleWidth = true }));
            buttonLayout.Rows.Add(new Eto.Forms.TableRow { ScaleHeight = true });

            // Link
            var linkLayout = new Eto.Forms.TableLayout();
            linkLayout.Padding = 0;
            linkLayout.Spacing = new Eto.Drawing.Size(0, 0);
            linkLayout.Width   = contentWidth;
            // The trailing empty cell with ScaleWidth absorbs the spare width, keeping the prefix
            // and the link together at the left.
            linkLayout.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(lblLinkPrefix, false),
                new Eto.Forms.TableCell(lnkWebsite, false),
                new Eto.Forms.TableCell { ScaleWidth = true }));

            // Text panel
            var textLayout = new Eto.Forms.TableLayout();
            textLayout.Padding = new Eto.Drawing.Padding(0, 10);
            textLayout.Spacing = new Eto.Drawing.Size(0, 0);
            textLayout.Width   = contentWidth;
            textLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(textArea, false)));

            // Content layout
            var contentLayout = new Eto.Forms.TableLayout();
            contentLayout.Padding = 0;
            contentLayout.Spacing = new Eto.Drawing.Size(0, 5);
            contentLayout.Width   = contentWidth;
            contentLayout.Height  = layoutHeight - 2 * headerPadding;
            contentLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(headerLayout, false)));
            // This is the only scaling row in contentLayout, so the text panel gets the space left
            // in its 475 − 52 = 423 pixel height.
            contentLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(textLayout, false)) { ScaleHeight = true });
            contentLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(linkLayout, false)));
            contentLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(buttonLayout, false)));
            contentLayout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(lblCopyright, false)));

            // Logo centered in the side panel, content beside it
            footerLayout.Add(logoBitmap, (sidePanel.Width - logoBitmap.Width) / 2, headerPadding);
            // The content column starts at x = 26 + 40 = 66, just right of the side panel, and at
            // y = 26.
            footerLayout.Add(contentLayout, headerPadding + sidePanelWidth, headerPadding);

            dialog.Content = footerLayout;

            bool result = dialog.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
            return result;
        }

        private static void OpenWebsite()
        {
            try
            {
                // UseShellExecute = true lets the operating system open the address in the default
                // browser; without it Process.Start would try to run it as an executable.
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName        = "https://www.example.com",
                    UseShellExecute = true
                };
                // Any failure to launch is swallowed, so a click on the link never throws out of
                // the dialog's event handler.
                System.Diagnostics.Process.Start(startInfo);
            }
            catch
            {
            }
        }
    }
}
