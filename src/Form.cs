using System;
using System.Linq;
using System.Windows.Forms;
using jalmero.Ftp;

namespace FTPSimple
{
    /// <summary>
    /// The main window: the server settings with Apply and Test, the language list, and the log list
    /// that Logger writes to while the window is open.
    /// </summary>
    public partial class Form : System.Windows.Forms.Form
    {
        private readonly Setting setting;

        public Form(Setting setting)
        {
            InitializeComponent();
            this.setting = setting;
            textBoxHost.Text = setting.Host;
            textBoxPort.Text = setting.Port.ToString();
            textBoxUsername.Text = setting.Username;
            textBoxPassword.Text = setting.Password;

            // Auto first, then each language under its own name, in LangEnum order.
            comboBoxLang.Items.Add(FtpClientHelper.GetLangText("Auto"));
            foreach (LangEnum lang in Enum.GetValues(typeof(LangEnum)).Cast<LangEnum>().Where(l => l != LangEnum.Auto))
                comboBoxLang.Items.Add(setting.LangMap[lang]["Language"]);
            comboBoxLang.SelectedIndex = (int)setting.langIndex;

            // The file holds the oldest line first; the list shows the newest on top, as Logger inserts.
            listBoxLog.Items.AddRange(Logger.ReadAllLines().Reverse().ToArray());
            Logger.ListBox = listBoxLog;
            Logger.bUI = true;
        }

        private void ApplyLang()
        {
            groupBoxServer.Text = FtpClientHelper.GetLangText("LabelFTPServer");
            labelHost.Text = FtpClientHelper.GetLangText("LabelHost");
            labelPort.Text = FtpClientHelper.GetLangText("LabelPort");
            labelUsername.Text = FtpClientHelper.GetLangText("LabelUsername");
            labelPassword.Text = FtpClientHelper.GetLangText("LabelPassword");
            buttonSetting.Text = FtpClientHelper.GetLangText("ButtonSetting");
            buttonTest.Text = FtpClientHelper.GetLangText("ButtonTest");
            comboBoxLang.Items[0] = FtpClientHelper.GetLangText("Auto");
        }

        private void CopyBoxesToSetting()
        {
            setting.Host = textBoxHost.Text;
            setting.Port = int.Parse(textBoxPort.Text);
            setting.Username = textBoxUsername.Text;
            setting.Password = textBoxPassword.Text;
        }

        private void comboBoxLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            setting.langIndex = (LangEnum)comboBoxLang.SelectedIndex;
            ApplyLang();
        }

        private void buttonSetting_Click(object sender, EventArgs e)
        {
            CopyBoxesToSetting();
            setting.Save();
        }

        private void buttonTest_Click(object sender, EventArgs e)
        {
            CopyBoxesToSetting();
            bool success = FtpClientHelper.GetFileList(setting.FtpRootUrl) != null;
            if (success)
                Logger.Info("Test", setting.FtpRootUrl, FtpClientHelper.GetLangText("Success"));
            MessageBox.Show(this, FtpClientHelper.GetLangText(success ? "Success" : "Failed"), buttonTest.Text);
        }
    }
}
