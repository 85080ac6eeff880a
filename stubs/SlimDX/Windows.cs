// Stand-in for SlimDX.Windows (SlimDX is not served here): RenderForm is a plain WinForms Form,
// and MessagePump calls the loop from a WinForms timer on the message loop. Only the members
// that the engine calls.
namespace SlimDX.Windows
{
    using System.Windows.Forms;

    public delegate void MainLoop();

    public class RenderForm : Form
    {
        public RenderForm() : this("SlimDX") { }

        public RenderForm(string text)
        {
            Text = text;
        }
    }

    public static class MessagePump
    {
        /// <summary>
        /// Shows the form and calls the loop over and over on the message loop, until the form
        /// closes.
        /// </summary>
        public static void Run(Form form, MainLoop mainLoop)
        {
            using (Timer timer = new Timer())
            {
                timer.Interval = 1;
                timer.Tick += (s, e) =>
                {
                    if (!form.IsDisposed)
                        mainLoop();
                };
                form.FormClosed += (s, e) => timer.Stop();
                timer.Start();
                Application.Run(form);
            }
        }
    }
}
