using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALRIVIA.Selsadex.Tests
{
    /// <summary>
    /// The jobs as a user does them: the form shown, its buttons and menu items clicked, over the
    /// stand-in adapters and codec in stubs/.
    /// </summary>
    public class FormAI3204Tests : IDisposable
    {
        // The default command file as the build copies it beside the program.
        static readonly String ShippedFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AI3204File", "TI3204.txt");

        FormAI3204 _form;

        void Open(int portType)
        {
            _form = new FormAI3204(portType);
            _form.Show();
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        Control Find(String name)
        {
            // Looks only at the form's direct children, by Name; a nested control would come back
            // null.
            return _form.Controls[name];
        }

        String Click(String buttonName)
        {
            ((Button)Find(buttonName)).PerformClick();
            // PerformClick runs the handler before returning, so the text read here is that
            // click's output.
            return Find("richTextBox_Msg").Text;
        }

        String Menu(int item, String text)
        {
            RichTextBox box = (RichTextBox)Find("richTextBox_RealTimeCmd");
            box.Text = text;
            // Item 0 runs the cursor's line, 1 the last command and 2 all commands, as the tests
            // below use them.
            box.ContextMenuStrip.Items[item].PerformClick();
            return Find("richTextBox_Msg").Text;
        }

        // Acts on the next modal window (a dialog or message box) once it shows.
        static void OnNextDialog(Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread, which the modal dialog's message loop
            // keeps pumping while ShowDialog blocks the caller.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null)
                    return;
                // Disposed first so the action runs only once; ticks before the dialog shows
                // simply return.
                timer.Dispose();
                act(dialog);
            };
            timer.Start();
        }

        [Theory]
        [InlineData(0, "A5")]
        [InlineData(1, "5A")]
        public void StartsOnEitherAdapterAndRunsTypedCommands(int portType, String value)
        {
            Open(portType);
            Assert.EndsWith(@"\AI3204File\TI3204.txt", Find("textBox_FileName").Text);
            // Each case writes a different value before reading it back, so a value left in the
            // shared codec by another test cannot pass.
            Find("richTextBox_RealTimeCmd").Text = "w 30 05 " + value + "\nr 30 05";
            String msg = Click("button_SendAllCmd");
            Assert.Contains("W:05 " + value + " ->完成!", msg);
            Assert.Contains("读取地址05: 返回值= " + value, msg);
        }

        [Fact]
        public void InitButtonShowsResult()
        {
            Open(0);
            Assert.Equal("端口初始化成功!", Click("button_init"));
        }

        // Chooses the file through the "..." button's dialog, typed into its file name box.
        void SelectFile(String path)
        {
            // Set up before the click, because the click blocks inside the dialog until it is
            // accepted.
            OnNextDialog(dialog =>
            {
                // Takes the dialog's editable combo box as its file name box.
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            });
            ((Button)Find("button_SelectFile")).PerformClick();
        }

        [Fact]
        public void SelectedFileIsShown()
        {
            Open(0);
            SelectFile(ShippedFile);
            Assert.Equal(ShippedFile, Find("textBox_FileName").Text);
        }

        [Fact]
        public void LoadListsTheFileOrSaysItIsMissing()
        {
            String path = Path.Combine(Path.GetTempPath(), "ai3204-load.txt");
            File.WriteAllText(path, "w 30 0A 42\n");
            Open(0);
            SelectFile(path);
            ((Button)Find("button_LoadFile")).PerformClick();
            Assert.Equal("w 30 0A 42", Find("richTextBox_LoadCmd").Text.Trim());
            // A path typed into the box is the one loaded.
            Find("textBox_FileName").Text = ShippedFile;
            ((Button)Find("button_LoadFile")).PerformClick();
            Assert.Contains("r 30 05", Find("richTextBox_LoadCmd").Text);
            Find("textBox_FileName").Text = path;
            File.Delete(path);
            bool said = false;
            // With the file gone the load must show a modal box; closing it lets the click return.
            OnNextDialog(box =>
            {
                said = true;
                box.Close();
            });
            ((Button)Find("button_LoadFile")).PerformClick();
            Assert.True(said);
        }

        [Fact]
        public void DefaultFileRunsOnSend()
        {
            Open(1);
            SelectFile(ShippedFile);
            ((Button)Find("button_LoadFile")).PerformClick();
            String msg = Click("button_Send");
            Assert.Contains("延时10毫秒 ->完成!", msg);
            Assert.Contains("读取地址05: 返回值= A5", msg);
        }

        [Fact]
        public void MenuSendsAllCommands()
        {
            Open(0);
            String msg = Menu(2, "w 30 08 01\nd 10\nr 30 08");
            Assert.Contains("W:08 01", msg);
            Assert.Contains("延时10毫秒", msg);
            Assert.Contains("返回值= 01", msg);
        }

        [Fact]
        public void LastLineRunsTheLastCommandOnly()
        {
            Open(0);
            // The last line is a comment, so the last command is the write, not the read.
            String text = "r 30 05\nw 30 09 77\n; 注释";
            Find("richTextBox_RealTimeCmd").Text = text;
            Assert.Equal("W:09 77 ->完成!", Click("button_SendLastLine").Trim());
            Assert.Equal("W:09 77 ->完成!", Menu(1, text).Trim());
        }

        [Fact]
        public void CursorCommandRunsTheCommandOnTheCursorsLine()
        {
            Open(1);
            RichTextBox box = (RichTextBox)Find("richTextBox_RealTimeCmd");
            box.Text = "w,30,05,11\nw 30 06 22\nr 30 06";
            // With the cursor at the end, the read on the last line is the one run.
            box.SelectionStart = box.Text.Length;
            Assert.StartsWith("读取地址06: 返回值=", Click("button1"));
            box.Text = "d 5\nw 30 05 11\nr 30 05";
            box.SelectionStart = box.Text.IndexOf("w 30");
            box.ContextMenuStrip.Items[0].PerformClick();
            Assert.Equal("W:05 11 ->完成!", Find("richTextBox_Msg").Text.Trim());
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            Open(0);
            ((Button)Find("button_Exit")).PerformClick();
            // Exit closes the shown form, which disposes it.
            Assert.True(_form.IsDisposed);
        }

    }
}
