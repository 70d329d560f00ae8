using System.Windows.Forms;

namespace FTPSimple
{
    /// <summary>
    /// A MessageBox owned by a TopMost form, so it stays above other windows even when the program
    /// has no window of its own.
    /// </summary>
    public static class MessageBoxTopMost
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (System.Windows.Forms.Form owner = new System.Windows.Forms.Form() { TopMost = true })
            {
                return MessageBox.Show(owner, text, caption, buttons, icon);
            }
        }
    }
}
