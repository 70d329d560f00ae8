using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace FTPSimple
{
    /// <summary>
    /// Provides functionality for storing and retrieving FTP connection settings and UI language preference
    /// from the application configuration file.
    /// </summary>
    /// <remarks>
    /// The <see cref="Setting"/> class encapsulates persistent configuration management for an FTP client
    /// application. It handles the lifecycle of application settings, including defaults, loading from disk,
    /// and saving to disk. FTP credentials (specifically the password) are encrypted using AES-ECB before
    /// being written to the configuration file and decrypted when loaded, providing basic obfuscation of
    /// sensitive data at rest.
    ///
    /// The class also supports internationalization (i18n) through a per-culture dictionary that maps
    /// UI string keys to localized values. The language can be set to <see cref="LangEnum.Auto"/> to
    /// automatically detect the culture from the operating system, or explicitly set to a specific
    /// supported language.
    ///
    /// Configuration is persisted in the executable's standard .NET configuration file,
    /// which is created automatically if it does not already exist.
    /// </remarks>
    public class Setting
    {
        // Shared property
        protected static string configFileName = @"FTPSimple.exe";
        /// <summary>
        /// Ensures the application's configuration file exists.
        /// </summary>
        static Setting()
        {
            // Runs once before the first Setting is used, so the config file already exists when
            // the constructor's Load opens it.
            CheckConfigFile();
        }

        // Custom property
        public string Host { get; set; }
        public int Port { get; set; } = 21;
        public string Username { get; set; }
        public string Password { get; set; }

        // Stores the user's language preference as the chosen enum value.
        // Defaults to LangEnum.Auto, meaning the language is determined at runtime
        // from the operating system's culture, allowing the UI to follow the user's
        // system language without manual configuration.
        public LangEnum langIndex = LangEnum.Auto;
    
        // Property Language, it will check the UI language according to the configure file
        /// <summary>
        /// Gets or sets the UI language for the FTP client.
        /// </summary>
        /// <remarks>
        /// The getter resolves <see cref="LangEnum.Auto"/> to a concrete language based on the
        /// system's current culture, falling back to <see cref="LangEnum.English"/> for
        /// unsupported cultures. The setter simply stores the stored index for later use.
        /// </remarks>
        public LangEnum Lang {
            get{
                // Auto is resolved on every read and never written back, so langIndex stays Auto
                // and Save persists Auto rather than the detected language.
                if(langIndex == LangEnum.Auto) {
                    switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                    {
                        case "en":
                            return LangEnum.English;
                        case "de":
                            return LangEnum.German;
                        case "fr":
                            return LangEnum.French;
                        case "it":
                            return LangEnum.Italian;
                        // Every Chinese culture has the two-letter name "zh", so each of them maps
                        // to the single Chinese table.
                        case "zh":
                            return LangEnum.Chinese;
                        // Any culture without its own table falls back to English.
                        default:
                            return LangEnum.English;
                    }
                }else{
                    return langIndex; 
                }
            }

            set {
                langIndex = value;
            }
        }

        // Stores all localized UI strings, organized as a two-level dictionary:
        // the outer key is a LangEnum value identifying the language, and the inner
        // key is a string resource identifier (e.g., "Auto", "Language", "LabelHost"),
        // with its value being the localized text displayed in the UI.
        // This structure enables the LangMap property to hold translations for all
        // supported languages simultaneously, simplifying language switching at runtime.
        public Dictionary<LangEnum, Dictionary<string, string>> LangMap { get; set; }
        public string FtpRootUrl { get { return "ftp://" + Host + ":" + Port + "/"; } }

        // Stores the encryption key used by RijndaelManaged for AES encryption/decryption
        // of sensitive data such as the FTP password before persisting to the configuration file.
        // The key is 32 characters long to satisfy the 256-bit key length requirement of AES.
        // Marked readonly to prevent accidental modification at runtime.
        private readonly string Key = "REPLACE_WITH_32_CHARACTER_KEY___";

        /// <summary>
        /// Default constructor that automatically loads settings from persistent storage.
        /// </summary>
        public Setting()
        {
            Load();
        }

        /// <summary>
        /// Resets all settings to their default values.
        /// </summary>
        public void Reset()
        {
            Host = string.Empty;
            // This must match the initializer on Port so that a fresh instance and a reset
            // instance agree.
            Port = 21;
            Username = string.Empty;
            Password = string.Empty;

            // Reset the language preference to Auto mode, which dynamically
            // resolves the UI language from the system culture at runtime rather
            // than using a fixed language setting.
            langIndex = LangEnum.Auto;
        }

        // ===============================
        // ============ Load =============
        // ===============================
        /// <Summary>
        /// Build the localized UI strings for all supported languages
        /// </Summary>
        public Dictionary<LangEnum, Dictionary<string, string>> LoadLang()
        {
            // Every language table must hold the same keys; a key added to one table and not the
            // others throws KeyNotFoundException when looked up in those languages.
            Dictionary<LangEnum, Dictionary<string, string>> dic = new Dictionary<LangEnum, Dictionary<string, string>>();
            // Chinese
            dic[LangEnum.Chinese] = new Dictionary<string, string> {
                { "Auto","自动"},
                { "Language","中文"},
                { "LabelFTPServer","FTP 服务器" },
                { "LabelHost","FTP主机:" },
                { "LabelUsername","FTP用户名:" },
                { "LabelPassword","FTP密码:" },
                { "LabelPort","FTP端口:" },
                { "ButtonSetting","应用" },
                { "ButtonTest","测试" },
                { "Success","成功" },
                { "Failed","失败" },
                { "Error","错误" },
                { "ProgressTitle","FTP传输" }
            };

            // English
            dic[LangEnum.English] = new Dictionary<string, string> {
                { "Auto","Auto"},
                { "Language","English"},
                { "LabelFTPServer","FTP Server" },
                { "LabelHost","FTP Host:" },
                { "LabelUsername","FTP Username:" },
                { "LabelPassword","FTP Password:" },
                { "LabelPort","FTP Port:" },
                { "ButtonSetting","Apply" },
                { "ButtonTest","Test" },
                { "Success","Success" },
                { "Failed","Failed" },
                { "Error","Error" },
                { "ProgressTitle","FTP Transfering" }
            };

            // French
            dic[LangEnum.French] = new Dictionary<string, string> {
                { "Auto","Voiture"},
                { "Language","Français"},
                { "LabelFTPServer","Serveur FTP" },
                { "LabelHost","FTP Hôte:" },
                { "LabelUsername","FTP Utilisateur:" },
                { "LabelPassword","FTP MDP:" },
                { "LabelPort","FTP Port:" },
                { "ButtonSetting","Appliquer" },
                { "ButtonTest","Test" },
                { "Success","Succès" },
                { "Failed","Raté" },
                { "Error","Erreur" },
                { "ProgressTitle","Transfert FTP" }
            };

            // German
            dic[LangEnum.German] = new Dictionary<string, string> {
                { "Auto","Auto"},
                { "Language","Deutsch"},
                { "LabelFTPServer","FTP-Server" },
                { "LabelHost","FTP Gastgeber:" },
                { "LabelUsername","FTP Benutzer:" },
                { "LabelPassword","FTP Passwort:" },
                { "LabelPort","FTP Hafen:" },
                { "ButtonSetting","Bewerbung" },
                { "ButtonTest","Test" },
                { "Success","Erfolg" },
                { "Failed","Misslungen" },
                { "Error","Fehler" },
                { "ProgressTitle","FTP-Übertragung" }
            };

            // Italian
            dic[LangEnum.Italian] = new Dictionary<string, string> {
                { "Auto","Auto"},
                { "Language","Italiano"},
                { "LabelFTPServer","Server FTP" },
                { "LabelHost","FTP Ospite:" },
                { "LabelUsername","FTP Utente:" },
                { "LabelPassword","FTP Password:" },
                { "LabelPort","FTP Porto:" },
                { "ButtonSetting","Applicare" },
                { "ButtonTest","Test" },
                { "Success","Successo" },
                { "Failed","Fallito" },
                { "Error","Errore" },
                { "ProgressTitle","Trasferimento FTP" }
            };
            return dic;
        }
        /// <summary>
        /// Load the local confifuration file to processing
        /// </summary>
        public void Load() {
            // Reset runs first so any key missing from the file keeps its default instead of a
            // value from an earlier Load.
            Reset();
            Configuration config = ConfigurationManager.OpenExeConfiguration(GetCurrentAppPath());
            if (config != null)
            {
                AppSettingsSection section = (AppSettingsSection)config.GetSection("appSettings");
                if (section != null && section.Settings != null)
                {
                    KeyValueConfigurationCollection settings = section.Settings;
                    string[] settingKeys = settings.AllKeys;
                    if (settingKeys.Contains("Host"))
                    {
                        this.Host = settings["Host"].Value;
                    }
                    if (settingKeys.Contains("Port"))
                    {
                        // int.Parse throws on a non-numeric entry, and that escapes the
                        // constructor.
                        this.Port = int.Parse(settings["Port"].Value);
                    }
                    if (settingKeys.Contains("Username"))
                    {
                        this.Username = settings["Username"].Value;
                    }
                    if (settingKeys.Contains("Password"))
                    {
                        this.Password = Decrypt(settings["Password"].Value, Key);
                    }
                    if (settingKeys.Contains("Language"))
                    {
                        // Language is stored as the enum's numeric value (see Save). The cast does
                        // not check range, so an unknown number is kept as an undefined LangEnum.
                        this.langIndex = (LangEnum)int.Parse(settings["Language"].Value);
                    }
                    // LangMap is only assigned when an appSettings section exists; otherwise it
                    // stays null after construction.
                    this.LangMap = LoadLang();
                }
            }
        }

        // ===============================
        // ============ Save =============
        // ===============================
        /// <Summary>
        /// Save the preferences to the local configuration file
        /// </Summary>
        public void Save() {
            // Save writes the in-memory values as they stand; it does not reload the file first,
            // so edits made to the file since Load are overwritten for these five keys.
            var config = ConfigurationManager.OpenExeConfiguration(GetCurrentAppPath());
            var settings = config.AppSettings.Settings;

            // Host
            if (settings.AllKeys.Contains("Host"))
            {
                settings["Host"].Value = Host;
            }
            else
            {
                settings.Add("Host", Host);
            }

            // Port
            if (settings.AllKeys.Contains("Port"))
            {
                settings["Port"].Value = Port.ToString();
            }
            else
            {
                settings.Add("Port", Port.ToString());
            }

            // Username
            if (settings.AllKeys.Contains("Username"))
            {
                settings["Username"].Value = Username;
            }
            else
            {
                settings.Add("Username", Username);
            }

            // Password
            if (settings.AllKeys.Contains("Password"))
            {
                // Only the password is encrypted; Host, Port and Username are written as plain
                // text.
                settings["Password"].Value = Encrypt(Password, Key);
            }
            else
            {
                settings.Add("Password", Encrypt(Password, Key));
            }

            // Language
            if (settings.AllKeys.Contains("Language"))
            {
                // The "d" format writes the numeric value, which is the only form Load can parse
                // back.
                settings["Language"].Value = langIndex.ToString("d");
            }
            else
            {
                settings.Add("Language", langIndex.ToString("d"));
            }

            // Modified mode writes only the changed settings.
            config.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, later ConfigurationManager reads in this process would still
            // return the cached section from before the save.
            ConfigurationManager.RefreshSection("appSettings");
        }


        // ======================================
        // ======= Encrypt and Decrypt ==========
        // ======================================
        /// <summary>
        /// Encrypt into base64 string using RijndaelManaged(ECB)
        /// </summary>
        /// <param name="plainText">Plain text</param>
        /// <param name="key">key, must be 32 letter</param>
        /// <returns>Encrypted base64 string</returns>
        private static string Encrypt(string plainText, string key) {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }
            // The UTF-8 byte length of the key sets the AES key size and must be 16, 24 or 32
            // bytes, or assigning rijAlg.Key throws; 32 single-byte characters give a 256-bit key.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            RijndaelManaged rijAlg = new RijndaelManaged();
            rijAlg.Key = keyBytes;
            rijAlg.Mode = CipherMode.ECB;
            rijAlg.Padding = PaddingMode.PKCS7; 
            using (ICryptoTransform encryptor = rijAlg.CreateEncryptor())
            {
                byte[] encryptedBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                // convert secondly: binary -> base64 (UTF8) -> base64 (UTF8)
                string base64 = Convert.ToBase64String(encryptedBytes);
                // The ciphertext is Base64-encoded twice. For the 5-character password "abcde": 5
                // bytes, padded by PKCS7 to 16, become 24 Base64 characters, which become 32
                // characters after the second pass. Decrypt undoes both passes in reverse order,
                // so both methods must change together.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(base64));
            } 
        }

        /// <summary>
        /// Decrypt the encrypter string using RijndaelManaged(ECB)
        /// </summary>
        /// <param name="encryptedText">Encrypted base64 string</param>
        /// <param name="key">key, must be 32 letter</param>
        /// <returns>Plain text</returns>
        private static string Decrypt(string encryptedText, string key) { 
            if (string.IsNullOrEmpty(encryptedText))
            {
                return string.Empty;
            }

            // convert firstly: base64 (UTF8) -> base64 -> binary
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            // A stored value that is not double Base64 throws FormatException here, and a wrong
            // key or altered bytes make TransformFinalBlock throw on the padding; either error
            // escapes Load and the constructor.
            byte[] encryptedBytes = Convert.FromBase64String(Encoding.UTF8.GetString(Convert.FromBase64String(encryptedText)));
            
            RijndaelManaged rijAlg = new RijndaelManaged();
            rijAlg.Key = keyBytes; 
            rijAlg.Mode = CipherMode.ECB;
            rijAlg.Padding = PaddingMode.PKCS7; 
            using (ICryptoTransform decryptor = rijAlg.CreateDecryptor()) {
                byte[] plainBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                return Encoding.UTF8.GetString(plainBytes);
            }
        }

        /// <summary>
        /// Get the configuration file path according to the local execution environment
        /// </summary>
        /// <returns>File path</returns>
        public static string GetCurrentConfigFilePath()
        {
            // This path must match the file OpenExeConfiguration reads for the executable, which
            // is the executable path with ".config" appended.
            return GetCurrentAppPath() + @".config";
        }

        /// <summary>
        /// Get current execution path
        /// </summary>
        /// <returns>File path</returns>
        public static string GetCurrentAppPath()
        { 
            return Application.ExecutablePath; 
        }

        /// <summary>
        /// Check if the configuration file exists
        /// </summary>
        public static void CheckConfigFile()
        {
            // An existing file is never rewritten, even if it has no appSettings section.
            string configFilePath = GetCurrentConfigFilePath();
            if (File.Exists(configFilePath)) { 
                return;
            }

            // Create a default configuration file
            using (FileStream fs = File.Create(configFilePath))
            {
                using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    // The file starts with an empty appSettings section, so Load finds no keys and
                    // keeps every default, and Save adds each key on first use.
                    writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    writer.WriteLine("<configuration>");
                    writer.WriteLine("  <appSettings>");
                    writer.WriteLine("  </appSettings>");
                    writer.WriteLine("</configuration>"); 
                    writer.Flush();
                }
            }
            return;
        }
    }
}
