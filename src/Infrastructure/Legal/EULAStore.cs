/*
 * Records whether the user has accepted the license, and shows the modal dialog that asks for it.
 * UserAcceptedEULA checks a process-wide flag first, then a JSON record in the user's roaming
 * application-data folder. SaveAcceptance sets that flag and rewrites the record through a
 * temporary file. EnsureKeys creates two protected random 32-byte keys. ReadEncryptedAcceptance
 * uses those keys to check the HMAC-SHA256 on an AES container and then decrypt it.
 * ShowAcceptanceDialog returns true only when the accept button is enabled and clicked, and
 * callers persist the result through SaveAcceptance or MarkAccepted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using BellaNex.UI.Controls;
using Newtonsoft.Json;

namespace BellaNex.Infrastructure.Legal
{
    /// <summary>
    /// Stocke l’acceptation de l’EULA dans un AppData utilisateur, avec :
    ///  - clés aléatoires de 32 octets protégées localement
    ///  - lecture d’un conteneur chiffré en AES puis authentifié en HMAC-SHA256
    ///
    /// Politique :
    ///  - acceptation volontairement non expirée
    ///  - changement de clé = EULA refusée
    /// </summary>
    public static partial class EULAStore
    {
        /// <summary>
        /// Must equal the schemaVersion field of a stored record, or HasStoredAcceptance rejects
        /// the record.
        /// </summary>
        private const int SchemaVersion = 1;

        /// <summary>
        /// Compared by exact string equality against the stored eulaVersion, so changing this value
        /// makes every earlier record fail and the user is asked again.
        /// </summary>
        private const string EulaVersion = "2026-01";
        /// <summary>
        /// Used only as the subfolder name under the roaming application-data folder, so every path
        /// below sits inside it.
        /// </summary>
        private const string Context = "2025";

        private static readonly string BaseDir =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Context);

        private static readonly string StoreDir =
            Path.Combine(BaseDir, "Legal", "EULA");

        private static readonly string KeyFile =
            Path.Combine(StoreDir, "k.bin");

        private static readonly string DataFile =
            Path.Combine(StoreDir, "acceptance.json");

        private static readonly string MacFile =
            Path.Combine(StoreDir, "acceptance.mac");

        private static readonly string EncryptedFile =
            Path.Combine(StoreDir, "acceptance.bin");

        /// <summary>
        /// Once set true it is never reset in this class, so acceptance holds for the rest of the
        /// process without rereading the disk.
        /// </summary>
        private static bool acceptedInMemory;

        /// <summary>
        /// Each key file is created only when missing, so existing keys are never overwritten. The
        /// MAC key branch relies on StoreDir already existing, which is true whenever the user key
        /// file already exists or was just created by the first branch.
        /// </summary>
        public static void EnsureKeys()
        {
            if (!File.Exists(KeyFile))
            {
                Directory.CreateDirectory(StoreDir);

                var userKey = GenerateRandomBytes(32);
                CrossPlatformKeyProtector.SaveProtectedKey(KeyFile, userKey);
            }

            if (!File.Exists(MacFile))
            {
                var macKey = GenerateRandomBytes(32);
                CrossPlatformKeyProtector.SaveProtectedKey(MacFile, macKey);
            }
        }

        /// <summary>
        /// Reads the disk at most until a record is found valid. After that the cached flag answers
        /// without any file access, even if the record is later deleted.
        /// </summary>
        public static bool UserAcceptedEULA()
        {
            if (acceptedInMemory)
                return true;

            // A read or parse failure counts as not accepted rather than throwing, because
            // HasStoredAcceptance catches every exception.
            if (HasStoredAcceptance())
            {
                acceptedInMemory = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a borderless, fixed-size dialog centered on the primary screen and blocks on
        /// ShowModal. The result is true only through the enabled accept button; Escape, the close
        /// chevron and the left button all set false.
        /// </summary>
        internal static bool ShowAcceptanceDialog()
        {
            EtoFormsUI eto = new EtoFormsUI();

            // Layout arithmetic with these values: the text column is w - bw - 2*pad = 1140 - 250
            // - 120 = 770 pixels wide, placed at x = pad + bw = 310.
            int w = 1140; 
            int h = 640;

            // The multiplier is 1.0, so the panel is exactly the dialog height, 640.
            int panelHeight = (int)(h * 1.0);
            int pad = 60;
            const float radius = 12;

            int bw = 250;

            // --- Fond ---
            var accent = new CustomPanel(w, panelHeight, radius);

            // --- Rectangle ---
            var blueRect = new CustomPanel(bw, panelHeight, 0)
            {
                _NWCornerRadius = radius,
                _SWCornerRadius = radius,
                _BorderThickness = 0,
                _BackgroundColor = AppTheme.Palette[0]
            };

            // --- Dialog ---
            var dialog = new Dialog<bool>
            {
                Title = "License Information", // En anglais
                Padding = new Padding(0),
                Size = new Size(w, h),
                Resizable = false,
                MovableByWindowBackground = true,
                BackgroundColor = Colors.Transparent,
                WindowStyle = WindowStyle.None,
                Topmost = true,
                ShowInTaskbar = true,
                Location = new Point(
                    (int)(Screen.PrimaryScreen.WorkingArea.Width / 2 - w / 2),
                    (int)(Screen.PrimaryScreen.WorkingArea.Height / 2 - h / 2)
                )
            };

            // Escape
            dialog.KeyDown += (s, e) =>
            {
                // Escape gives the same false result as the close controls, so the keyboard cannot
                // bypass the disabled accept button.
                if (e.IsKeyDown(Keys.Escape))
                {
                    dialog.Result = false;
                    dialog.Close();
                }
            };

            // --- Charger le texte EULA ---
            string eulaText = null;

            // Any failure while decoding the embedded text leaves eulaText null, which selects the
            // built-in fallback text below.
            try
            {
                eulaText =
                    CustomControls.DecodeUtf8(Properties.Resources.ResourceBytes02);
            }
            catch
            {
                // on ignore l'erreur on utilise un texte par défaut
            }

            // si le fichier manque ou n'est pas lisible, on met un texte de secours
            bool hasScrolledToEnd = !string.IsNullOrWhiteSpace(eulaText);

            // The flag is false only when no usable text was loaded. In that case the fallback
            // text is shown and the accept button stays disabled, so acceptance can only be given
            // over the embedded text.
            if (hasScrolledToEnd == false)
            {
                eulaText =
                    "Fenwick Labs"    + Environment.NewLine + Environment.NewLine +
                    "End-User License Agreement (EULA)"      + Environment.NewLine +
                    "This agreement is between Fenwick Labs and the user or entity that purchases or installs the BellaNex SDK, You can read this agreement online " +
                    "in the Rhino plug-in directory or on this site: https://fenwick-labs.example/presentation.html"  + Environment.NewLine + Environment.NewLine +
                    "Disclaimer:"       + Environment.NewLine + Environment.NewLine +
                    "This software is provided “as is”, without warranty of any kind, express or implied, "
                    + "including but not limited to the warranties of merchantability, fitness for a particular purpose "
                    + "and non-infringement. In no event shall the authors or copyright holders be liable for any claim, "
                    + "damages or other liability, whether in an action of contract, tort or otherwise, arising from, out of "
                    + "or in connection with the software or the use or other dealings in the software."   + Environment.NewLine + Environment.NewLine +
                    "Despite the level of completion already reached, The Software is currently under active " 
                    + "development." + Environment.NewLine + Environment.NewLine +
                    "Any use of this software must comply with the terms of the GNU General Public Licence "
                    + "version 3 (GPL-3.0) for the free use, and the GNU Lesser General Public Licence "
                    + "version 3 (LGPL-3.0) for the commercial use. Especially, this software uses the NSGA-II package, "
                    + "which is covered by the GNU General Public Licence version 3 (GPL-3.0) for the free use, and "
                    + "the GNU Lesser General Public Licence version 3 (LGPL-3.0) for the commercial use" 
                    + Environment.NewLine + Environment.NewLine +
                    "This program is free software: you can redistribute it and/or modify it under the terms "
                    + "of the GNU General Public License as published by the Free Software Foundation, "
                    + "at your option, version 3 of the License." + Environment.NewLine + Environment.NewLine +
                    "By Using the Software, you agree to accept the above terms and conditions."   + Environment.NewLine + Environment.NewLine +
                    "Intellectual Property:";
            }

            // Text area height is (1 - 0.02*7) * 640 = 0.86 * 640 = 550.4, truncated to 550
            // pixels.
            float margin = 0.02f;

            // --- RichTextArea ---
            var eulaTextArea = new RichTextArea
            {
                Text = eulaText,
                TextAlignment = TextAlignment.Left,
                TextColor = AppTheme.DarkColor,
                Font = AppTheme.BodyFont,
                Width = w - bw - 2 * pad,
                Height = (int)((1 - margin * 7) * panelHeight),
                ReadOnly = true,
                BackgroundColor = Colors.Transparent,
            };

            // Starts the read-only view at the top of the text; the Shown handler repeats this
            // once the window actually exists.
            eulaTextArea.CaretIndex = 0;

            // --- Croix chevron ---  
            var chevron = new CustomButton(pad, pad, "Close", radius)
            {
                _BackgroundColor = AppTheme.Palette[6]
            };
            // The chevron, like the Escape handler, closes with a false result.
            chevron.Click += (s, e) =>
            {
                dialog.Result = false;
                dialog.Close();
            };

            // --- Panel custom ---
            var panelWrapper = new PixelLayout()
            {
                Width = w,
                Height = panelHeight,
                BackgroundColor = Colors.Transparent
            };

            // Added in this order so the colored side strip is drawn over the left part of the
            // full-width background.
            panelWrapper.Add(accent, 0, 0);
            panelWrapper.Add(blueRect, 0, 0);

            // Puts the close chevron pad pixels in from the background panel's right edge and pad
            // pixels down from the top.
            panelWrapper.Add(chevron, accent.Width - chevron.Width - pad, pad);

            // --- Boutons ---
            var acceptButton = new CustomButton(20, 55, "Close", radius)
            {
                _Font = AppTheme.SubheadingFont,
                _TextColor = AppTheme.BackgroundColor,
                _BackgroundColor = AppTheme.Palette[6]
            };

            // Enabled state and color both follow the text-loaded flag, so with the fallback text
            // this button is grayed out and clicks do nothing.
            var buttonRefuser = new CustomButton(20, 55, "I accept", radius)
            {
                _Font = AppTheme.SubheadingFont,
                _TextColor = AppTheme.BackgroundColor,
                _BackgroundColor = hasScrolledToEnd ? AppTheme.Palette[2] : AppTheme.MutedColor,
                Enabled = hasScrolledToEnd
            };

            // à l'affichage : curseur en début de texte et focus sur le bouton
            dialog.Shown += (s, e) =>
            {
                // Deferred until after the window is shown, so the caret reset and focus apply to
                // live controls. Focus goes to the button whose click returns false, so pressing
                // Enter does not accept.
                Application.Instance.AsyncInvoke(() =>
                {
                    eulaTextArea.CaretIndex = 0;
                    acceptButton.Focus();
                });
            };

            // This button closes with a false result, the same as Escape and the chevron.
            acceptButton.Click += (s, e) =>
            {
                dialog.Result = false;
                dialog.Close();
            };

            buttonRefuser.Click += (s, e) =>
            {
                // Second guard next to Enabled = false: even if a click arrives, nothing is
                // accepted unless the license text was loaded.
                if (!hasScrolledToEnd) return;
                dialog.Result = true;
                dialog.Close();
            };

            // --- Bandeau latéral ---
            // Chargement de l'image depuis les ressources intégrées
            Bitmap drawingBitmap = null;

            // An unreadable image resource leaves drawingBitmap null, and the side strip is then
            // shown without it.
            try
            {
                drawingBitmap = CustomControls.ToEtoBitmap(Properties.Resources.ResourceImage21);
            }
            catch
            {
                // pas d'image si la ressource n'est pas lisible
            }

            // Centers the image horizontally within the side strip, pad pixels from the top.
            if (drawingBitmap != null) panelWrapper.Add(
                drawingBitmap,
                (blueRect.Width - drawingBitmap.Width) / 2,
                pad
            );

            // label haut
            var labelHaut = eto.CreateWrappedLabel("License Information", AppTheme.HeaderFont, AppTheme.DarkColor, TextAlignment.Left);

            // label intro
            var labelIntro = eto.CreateWrappedLabel(
                "To continue using BellaNex, read and accept the full license agreement below.",
                AppTheme.HeaderFont,
                AppTheme.DarkColor,
                TextAlignment.Left
            );

            // label racine
            var labelRacine = eto.CreateWrappedLabel(
                "Copyright © All rights reserved by Fenwick Labs",
                AppTheme.CaptionFont,
                AppTheme.MutedColor,
                TextAlignment.Left
            );

            // label bouton gauche
            var labelBoutonGauche = eto.CreateWrappedLabel(
                "Close without accepting.",
                AppTheme.BodyFont,
                AppTheme.DarkColor,
                TextAlignment.Left
            );
            // 1140 - 250 - 600 = 290 pixels, which keeps this label much narrower than the
            // 770-pixel column so it wraps.
            labelBoutonGauche.Width = w - bw - (int)(10 * pad);

            // label bouton droit
            var labelBoutonDroit = eto.CreateWrappedLabel(
                "Confirm license acceptance.",
                AppTheme.BodyFont,
                AppTheme.MutedColor,
                TextAlignment.Left
            );

            // lien vers la page Grasshopper
            var labelLink = new LinkButton
            {
                Text = "By clicking, you are viewing the Grasshopper “End-User License Agreement”.",
                TextColor = AppTheme.MutedColor,
                Font = AppTheme.CaptionFont
            };

            // Action du lien
            labelLink.Click += (s, e) => ShowGrasshopperEulaPage();

            // --- LAYOUT : en-tête ---
            var layout = new TableLayout();
            // The header block (title and intro) with 13-pixel gaps between rows.
            layout.Padding = new Padding(0, 18);
            layout.Spacing = new Size(0, 13);
            layout.Width = w - bw - 2 * pad;
            layout.Rows.Add(new TableRow(new TableCell(labelHaut, false) { ScaleWidth = true }));
            layout.Rows.Add(new TableRow(new TableCell(labelIntro, false) { ScaleWidth = true }));

            // --- LAYOUT : texte de la licence ---
            var layoutD = new TableLayout();
            layoutD.Padding = new Padding(0);
            layoutD.Spacing = new Size(0, 0);
            layoutD.Width = w - bw - 2 * pad;
            layoutD.Rows.Add(new TableRow(new TableCell(eulaTextArea, false)));
            layoutD.Rows.Add(new TableRow(new TableCell(labelBoutonGauche, false) { ScaleWidth = true }));
            // An empty row set to scale takes any spare height, keeping the text area and its
            // label pinned to the top.
            layoutD.Rows.Add(new TableRow() { ScaleHeight = true });

            // --- LAYOUT : copyright et lien ---
            var layoutC = new TableLayout();
            layoutC.Padding = new Padding(0);
            layoutC.Spacing = new Size(18, 0);
            layoutC.Width = w - bw - 2 * pad;
            layoutC.Rows.Add(
                new TableRow(
                    new TableCell(labelRacine, false),
                    new TableCell(labelLink, false),
                    new TableCell() { ScaleWidth = true }
                )
            );

            // --- LAYOUT : boutons ---
            var layoutB = new TableLayout();
            layoutB.Padding = new Padding(0);
            layoutB.Spacing = new Size(0, 0);

            layoutB.Width = w - bw - 2 * pad;
            // Both buttons scale, so they share the row width equally.
            layoutB.Rows.Add(
                new TableRow(
                    new TableCell(acceptButton, false) { ScaleWidth = true },
                    new TableCell(buttonRefuser, false) { ScaleWidth = true }
                )
            );
            layoutB.Rows.Add(new TableRow() { ScaleHeight = true });

            // mise en page
            var table = new TableLayout();
            table.Padding = new Padding(0);
            table.Spacing = new Size(0, 13);
            table.Width = w - bw - 2 * pad;
            // 640 - 2*60 = 520 pixels of height for the whole column. The buttons row is the only
            // scaling row, so it takes whatever the header, text and footer rows leave.
            table.Height = panelHeight - 2 * pad;
            table.Rows.Add(new TableRow(new TableCell(layout, false)));
            table.Rows.Add(new TableRow(new TableCell(layoutD, false)));
            table.Rows.Add(new TableRow(new TableCell(layoutB, false)) { ScaleHeight = true });
            table.Rows.Add(new TableRow(new TableCell(layoutC, false)));
            table.Rows.Add(new TableRow(new TableCell(labelBoutonDroit, false)));

            panelWrapper.Add(table, pad + bw, pad);

            dialog.Content = panelWrapper;

            // Owned by the host application's main window. The Result set by whichever handler
            // closed the dialog is returned here.
            bool result = dialog.ShowModal(global::Rhino.UI.RhinoEtoApp.MainWindow);

            return result;
        }

        /// <summary>
        /// UseShellExecute lets the operating system open the address in its default handler. Any
        /// failure, such as no browser being available, is swallowed, so the dialog stays open and
        /// usable.
        /// </summary>
        private static void ShowGrasshopperEulaPage()
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "https://rhino3d.com/plugins/design/grasshopper/", // le lien vers Grasshopper.
                    UseShellExecute = true // important pour que Windows gère le navigateur par défaut
                };

                Process.Start(psi);

            }
            catch
            {
                // on ignore simplement l'erreur si le navigateur n'est pas dispo
            }
        }

        /// <summary>
        /// The flag is set before writing. If the write throws, the exception propagates, but the
        /// current process still treats the license as accepted.
        /// </summary>
        public static void SaveAcceptance()
        {
            acceptedInMemory = true;
            WriteAcceptanceFile();
        }

        /// <summary>
        /// Sets only the in-memory flag. Nothing is written, so acceptance ends with the process.
        /// </summary>
        internal static void MarkAccepted()
        {
            acceptedInMemory = true;
        }

        /// <summary>
        /// Only the exact, case-sensitive string "ACCEPTED" is allowed; anything else, including
        /// null, throws. It then writes the same JSON record as SaveAcceptance.
        /// </summary>
        public static void SaveEncryptedAcceptance(string plainText)
        {
            if (plainText != "ACCEPTED")
                throw new ArgumentException("Unable to determine acceptance status.", nameof(plainText));

            SaveAcceptance();
        }

        private static bool HasStoredAcceptance()
        {
            try
            {
                // All three checks must pass: Accepted true, matching schema version and matching
                // EULA version. AcceptedAtUtc is stored but never checked here.
                if (!File.Exists(DataFile)) return false;
                var record = JsonConvert.DeserializeObject<AcceptanceRecord>(File.ReadAllText(DataFile, Encoding.UTF8));
                return record != null && record.Accepted && record.SchemaVersion == SchemaVersion && record.EulaVersion == EulaVersion;
            }
            catch
            {
                // Fail-closed, comme ValidateEncryptedAcceptance.
                return false;
            }
        }

        /// <summary>
        /// Turns ReadEncryptedAcceptance into a yes/no answer. A null result from a missing file,
        /// short container or bad MAC is false, and any exception is also false.
        /// </summary>
        private static bool ValidateEncryptedAcceptance()
        {
            try
            {
                return ReadEncryptedAcceptance() == "ACCEPTED";
            }
            catch
            {
                // Fail-closed : toute corruption, absence du MAC, clé illisible
                // ou JSON inattendu bloque à nouveau l’accès jusqu’à réacceptation.
                return false;
            }
        }

        /// <summary>
        /// Writes the record to a uniquely named hidden temporary file, flushes it to disk, then
        /// copies it over DataFile, so a failed write never leaves half a record in DataFile.
        /// </summary>
        private static void WriteAcceptanceFile()
        {
            var record = new AcceptanceRecord {
                SchemaVersion = SchemaVersion,
                EulaVersion = EulaVersion,
                Accepted = true,
                AcceptedAtUtc = DateTimeOffset.UtcNow
            };

            string json = JsonConvert.SerializeObject(record, Formatting.Indented);
            // Encoder created without a byte order mark, so the file holds plain UTF-8 JSON that
            // the UTF-8 read in HasStoredAcceptance parses directly.
            byte[] plain = new UTF8Encoding(false).GetBytes(json);

            Directory.CreateDirectory(StoreDir);

            // A fresh GUID in the name means concurrent saves never share a temporary file. The
            // leading dot and .tmp suffix keep it distinct from DataFile.
            string tempPath = Path.Combine(
                StoreDir,
                "." + Path.GetFileName(DataFile) + "." + Guid.NewGuid().ToString("N") + ".tmp");

            try
            {
                // CreateNew throws if the name already exists instead of appending to it;
                // Flush(true) pushes the bytes through to the disk before the copy.
                using (var tmp = new FileStream(tempPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    tmp.Write(plain, 0, plain.Length);
                    tmp.Flush(true);
                }

                // Overwrite is true, so an older record is replaced.
                File.Copy(tempPath, DataFile, true);
            }
            finally
            {
                // Cleanup runs on success and failure alike, and a failed delete is swallowed so
                // it cannot hide the original exception.
                try
                {
                    if (File.Exists(tempPath))
                        File.Delete(tempPath);
                }
                catch
                {
                    // Le fichier temporaire est inerte; son nettoyage peut
                    // attendre le prochain enregistrement.
                }
            }
        }

        /// <summary>
        /// Expected layout is [16-byte IV][ciphertext][32-byte HMAC]. It returns null when the file
        /// is missing, too short or fails the MAC check. Key-loading and decryption errors are
        /// thrown to the caller.
        /// </summary>
        public static string ReadEncryptedAcceptance()
        {
            if (!File.Exists(EncryptedFile)) return null;

            // Both keys are loaded before the length check, so a missing or unreadable key throws
            // even for a short container.
            byte[] userKey = LoadUserKey();
            byte[] container = File.ReadAllBytes(EncryptedFile);

            byte[] macKey = LoadKey();

            // 48 = 16 IV bytes + 32 MAC bytes, the smallest size that holds both.
            if (container.Length < 48) return null; // conteneur trop court

            int macLen = 32;
            // Example: an 80-byte container gives dataLen 48, split into a 16-byte IV and 32 bytes
            // of ciphertext, with the MAC in bytes 48 to 79.
            int dataLen = container.Length - macLen;

            byte[] ivAndCipher = new byte[dataLen];
            Array.Copy(container, 0, ivAndCipher, 0, dataLen);

            byte[] gotMac = new byte[macLen];
            Array.Copy(container, dataLen, gotMac, 0, macLen);

            // HMAC couvre IV + ciphertext
            using (var mac = new HMACSHA256(macKey))
            {
                // The MAC is checked before any decryption, so altered bytes are rejected without
                // ever reaching the decryptor.
                byte[] wantMac = mac.ComputeHash(ivAndCipher);
                if (!ConstantTimeEquals(gotMac, wantMac))
                    return null;
            }

            byte[] iv = new byte[16];
            Array.Copy(ivAndCipher, 0, iv, 0, iv.Length);

            using (var aes = Aes.Create())
            {
                aes.Key = userKey;
                aes.IV = iv;

                // Decrypts from offset 16 of the buffer, skipping the IV, with the Aes defaults
                // for mode and padding. The plaintext is read as UTF-8.
                using (var dec = aes.CreateDecryptor())
                using (var ms = new MemoryStream(ivAndCipher, iv.Length, ivAndCipher.Length - iv.Length))
                using (var cs = new CryptoStream(ms, dec, CryptoStreamMode.Read))
                using (var sr = new StreamReader(cs, Encoding.UTF8))
                    return sr.ReadToEnd();
            }
        }

        private static byte[] LoadUserKey()
        {
            return CrossPlatformKeyProtector.LoadProtectedKey(KeyFile);
        }

        private static byte[] LoadKey()
        {
            return CrossPlatformKeyProtector.LoadProtectedKey(MacFile);
        }

        /// <summary>
        /// Filled from the cryptographic random generator, used here for both 32-byte keys.
        /// </summary>
        private static byte[] GenerateRandomBytes(int count)
        {
            byte[] b = new byte[count];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(b);
            return b;
        }

        /// <summary>
        /// Different lengths return false at once; otherwise every byte pair is XORed and ORed into
        /// diff, so the loop always runs to the end. Example: {1,2} against {1,3} gives diff = 0 |
        /// (2^3) = 1, so the result is false.
        /// </summary>
        private static bool ConstantTimeEquals(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++)
                diff |= a[i] ^ b[i];
            return diff == 0;
        }

        // Type JSON (Newtonsoft.Json)
        private sealed class AcceptanceRecord
        {
            /// <summary>
            /// These JSON names are the on-disk field names, so renaming them makes existing
            /// records unreadable by HasStoredAcceptance.
            /// </summary>
            [JsonProperty("schemaVersion")]
            public int SchemaVersion { get; set; }

            [JsonProperty("eulaVersion")]
            public string EulaVersion { get; set; }

            [JsonProperty("accepted")]
            public bool Accepted { get; set; }

            /// <summary>
            /// Written from DateTimeOffset.UtcNow on each save; no code here reads it back.
            /// </summary>
            [JsonProperty("acceptedAtUtc")]
            public DateTimeOffset AcceptedAtUtc { get; set; }
        }
    }
}
