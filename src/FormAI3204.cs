/*
 * Windows form that drives one AI3204I2C instance. It picks a DB25 or USB port at construction,
 * loads a command file into the left box, and sends the commands typed in the right box all at
 * once, the last one only, or the one at the caret. Every handler runs synchronously on the UI
 * thread and then copies ErrorMsg into a text box. Buttons are disabled while their call runs; the
 * context-menu items do the same work without that step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALRIVIA.Selsadex
{
    public class FormAI3204 : System.Windows.Forms.Form
    {
        private RichTextBox richTextBox_LoadCmd;
        Button button_LoadFile;
        private Button button_init;
        private Button button_Send;
        private Button button_Exit;

        /// <summary>
        /// One helper serves the form's whole lifetime, and the file list and the typed commands
        /// share its _cmdList, so loading either replaces the other.
        /// </summary>
        AI3204I2C port = new AI3204I2C();
        TextBox textBox_FileName;
        private Button button_SelectFile;
        private Label label1;
        OpenFileDialog openFileDialog;
        private RichTextBox richTextBox_RealTimeCmd;
        private Label label2;
        private Label label3;
        private Button button_SendAllCmd;
        private Button button_SendLastLine;
        private RichTextBox richTextBox_Msg;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem 发送光标处命令ToolStripMenuItem;
        private ToolStripMenuItem 发送最后一条命令ToolStripMenuItem;
        private ToolStripMenuItem 发送所有命令ToolStripMenuItem;
        private Button button1;
        private IContainer components = null;


        /// <summary>
        /// 初始化串口， portType表示串口类型 0 ~ DB25, 1 ~ USB
        /// </summary>
        /// <param name="portType"></param>
        public FormAI3204(int portType)
        {
            InitializeComponent();
            // 0 selects the DB25 port class and any other value selects USB. Init runs once here,
            // but its message is not displayed until the init button is pressed.
            if (portType == 0)
                port.UsedPort = new PCDB25I2CPort();
            else
                port.UsedPort = new PCUSBI2CPort();

            port.Init();
            textBox_FileName.Text = port.FileName;
        }

        private void button_init_Click(object sender, EventArgs e)
        {
            button_init.Enabled = false;
            port.Init();
            richTextBox_Msg.Text = port.ErrorMsg;
            button_init.Enabled = true;
        }

        private void button_LoadFile_Click(object sender, EventArgs e)
        {
            button_LoadFile.Enabled = false;
            richTextBox_LoadCmd.Clear();
            // Refresh repaints the emptied box before the blocking load, since the handler holds
            // the UI thread until it returns.
            richTextBox_LoadCmd.Refresh();
            // Loads the path in the box, whether typed there or set by the "..." dialog.
            port.FileName = textBox_FileName.Text;
            port.LoadCmd();
            // Shows the echoed command lines, or the error with its line number; when the file is
            // missing, the previous ErrorMsg is shown again.
            richTextBox_LoadCmd.Text = port.ErrorMsg;
            button_LoadFile.Enabled = true;
        }

        private void button_Send_Click(object sender, EventArgs e)
        {
            button_Send.Enabled = false;
            richTextBox_Msg.Clear();
            richTextBox_Msg.Refresh();
            // Runs the list from whichever came later: the last file load or the last send of
            // typed commands.
            port.DoCmd();
            richTextBox_Msg.Text = port.ErrorMsg;
            button_Send.Enabled = true;
        }

        private void button_Exit_Click(object sender, EventArgs e)
        {
            // Disposing the form closes it.
            Dispose();
        }

        private void button_SelectFile_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBox_FileName.Text = openFileDialog.FileName;
                port.FileName = openFileDialog.FileName;
            }
        }

        private void button_SendLastLine_Click(object sender, EventArgs e)
        {
            button_SendLastLine.Enabled = false;
            richTextBox_Msg.Clear();
            richTextBox_Msg.Refresh();
            // Every command comes from a non-empty line, so the raw line count minus one is never
            // below the last command's index, and DoCmd always ends up running the last command.
            // E.g. "w 30 01 02\nx\nd 10" passes 2 with two commands and runs "d 10". Empty text
            // passes -1 and runs nothing.
            port.DoCmd(richTextBox_RealTimeCmd.Text, richTextBox_RealTimeCmd.Lines.Length - 1);
            richTextBox_Msg.Text = port.ErrorMsg;
            button_SendLastLine.Enabled = true;
            richTextBox_RealTimeCmd.Focus();
        }

        private void button_SendAllCmd_Click(object sender, EventArgs e)
        {

            button_SendAllCmd.Enabled = false;
            richTextBox_Msg.Clear();
            richTextBox_Msg.Refresh();
            // -1 makes DoCmd run every command in the box.
            port.DoCmd(richTextBox_RealTimeCmd.Text, -1);
            richTextBox_Msg.Text = port.ErrorMsg;
            button_SendAllCmd.Enabled = true;
            richTextBox_RealTimeCmd.Focus();
        }

        private void 发送最后一条命令ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox_Msg.Clear();
            richTextBox_Msg.Refresh();
            port.DoCmd(richTextBox_RealTimeCmd.Text, richTextBox_RealTimeCmd.Lines.Length - 1);
            richTextBox_Msg.Text = port.ErrorMsg;
            richTextBox_RealTimeCmd.Focus();
        }

        private void 发送所有命令ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox_Msg.Clear();
            richTextBox_Msg.Refresh();
            port.DoCmd(richTextBox_RealTimeCmd.Text, -1);
            richTextBox_Msg.Text = port.ErrorMsg;
            richTextBox_RealTimeCmd.Focus();
        }

        /// <summary>
        /// Finds the command on the caret's line by counting command lines wholly above it. Text
        /// before the caret is cut at its last newline, leaving only earlier lines, and with the
        /// caret on the first line the index is 0. E.g. with the caret on the third line of "w 30
        /// 01 02\nd 10\nw 30 03 04", two commands are counted and index 2 runs. If the caret line
        /// is not a command, the next command below runs, or the last one if none follows.
        /// </summary>
        private void SendCusorCmd()
        {
                int p = richTextBox_RealTimeCmd.SelectionStart;
                String tsString = richTextBox_RealTimeCmd.Text.Substring(0, p);
                p = tsString.LastIndexOf('\n');
                int cmdIndex = 0;
                if (p > 0)
                {
                    tsString = tsString.Substring(0, p);
                    String[] strLines = tsString.Split(new Char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    for (p = 0; p < strLines.Length; p++)
                    {
                        // Accepts the same lines GetCmdFromText does, so the count and the parsed
                        // list stay in step: longer than three characters once trimmed, w, d or r
                        // first, and a w line with a second field, spaces or commas between.
                        String line = strLines[p].Trim();
                        if (line.Length > 3 && "wWdDrR".IndexOf(line[0]) >= 0
                            && (Char.ToLower(line[0]) != 'w'
                                || line.Split(new Char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Length > 1))
                            cmdIndex++;
                    }
                }
                port.DoCmd(richTextBox_RealTimeCmd.Text, cmdIndex);
                richTextBox_Msg.Text = port.ErrorMsg;
        }
        private void 发送光标处命令ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SendCusorCmd();
            richTextBox_RealTimeCmd.Focus();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            SendCusorCmd();
            richTextBox_RealTimeCmd.Focus();
        }


        /// <summary>
        /// Disposes the designer container, which owns the context menu, and then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.richTextBox_LoadCmd = new System.Windows.Forms.RichTextBox();
            this.button_LoadFile = new System.Windows.Forms.Button();
            this.button_init = new System.Windows.Forms.Button();
            this.button_Send = new System.Windows.Forms.Button();
            this.button_Exit = new System.Windows.Forms.Button();
            this.textBox_FileName = new System.Windows.Forms.TextBox();
            this.button_SelectFile = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.richTextBox_RealTimeCmd = new System.Windows.Forms.RichTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button_SendAllCmd = new System.Windows.Forms.Button();
            this.button_SendLastLine = new System.Windows.Forms.Button();
            this.richTextBox_Msg = new System.Windows.Forms.RichTextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.发送最后一条命令ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.发送光标处命令ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.发送所有命令ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.button1 = new System.Windows.Forms.Button();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // richTextBox_LoadCmd
            // 
            this.richTextBox_LoadCmd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.richTextBox_LoadCmd.Location = new System.Drawing.Point(12, 64);
            this.richTextBox_LoadCmd.Name = "richTextBox_LoadCmd";
            this.richTextBox_LoadCmd.Size = new System.Drawing.Size(270, 362);
            this.richTextBox_LoadCmd.TabIndex = 0;
            this.richTextBox_LoadCmd.Text = "";
            // 
            // button_LoadFile
            // 
            this.button_LoadFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_LoadFile.Location = new System.Drawing.Point(36, 432);
            this.button_LoadFile.Name = "button_LoadFile";
            this.button_LoadFile.Size = new System.Drawing.Size(89, 32);
            this.button_LoadFile.TabIndex = 1;
            this.button_LoadFile.Text = "调入文件";
            this.button_LoadFile.UseVisualStyleBackColor = true;
            this.button_LoadFile.Click += new System.EventHandler(this.button_LoadFile_Click);
            // 
            // button_init
            // 
            this.button_init.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_init.Location = new System.Drawing.Point(489, 486);
            this.button_init.Name = "button_init";
            this.button_init.Size = new System.Drawing.Size(94, 32);
            this.button_init.TabIndex = 1;
            this.button_init.Text = "初始化端口";
            this.button_init.UseVisualStyleBackColor = true;
            this.button_init.Click += new System.EventHandler(this.button_init_Click);
            // 
            // button_Send
            // 
            this.button_Send.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Send.Location = new System.Drawing.Point(147, 432);
            this.button_Send.Name = "button_Send";
            this.button_Send.Size = new System.Drawing.Size(89, 32);
            this.button_Send.TabIndex = 1;
            this.button_Send.Text = "开始发送";
            this.button_Send.UseVisualStyleBackColor = true;
            this.button_Send.Click += new System.EventHandler(this.button_Send_Click);
            // 
            // button_Exit
            // 
            this.button_Exit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Exit.Location = new System.Drawing.Point(490, 623);
            this.button_Exit.Name = "button_Exit";
            this.button_Exit.Size = new System.Drawing.Size(95, 32);
            this.button_Exit.TabIndex = 1;
            this.button_Exit.Text = "退出";
            this.button_Exit.UseVisualStyleBackColor = true;
            this.button_Exit.Click += new System.EventHandler(this.button_Exit_Click);
            // 
            // textBox_FileName
            // 
            this.textBox_FileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_FileName.Location = new System.Drawing.Point(79, 12);
            this.textBox_FileName.Name = "textBox_FileName";
            this.textBox_FileName.Size = new System.Drawing.Size(457, 23);
            this.textBox_FileName.TabIndex = 2;
            // 
            // button_SelectFile
            // 
            this.button_SelectFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_SelectFile.Location = new System.Drawing.Point(542, 12);
            this.button_SelectFile.Name = "button_SelectFile";
            this.button_SelectFile.Size = new System.Drawing.Size(36, 22);
            this.button_SelectFile.TabIndex = 3;
            this.button_SelectFile.Text = "...";
            this.button_SelectFile.UseVisualStyleBackColor = true;
            this.button_SelectFile.Click += new System.EventHandler(this.button_SelectFile_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 4;
            this.label1.Text = "命令文件";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "txt";
            this.openFileDialog.FileName = "*.txt";
            this.openFileDialog.Filter = "文本文件|*.txt|所有文件|*.*";
            this.openFileDialog.Title = "选择命令文件";
            // 
            // richTextBox_RealTimeCmd
            // 
            this.richTextBox_RealTimeCmd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.richTextBox_RealTimeCmd.ContextMenuStrip = this.contextMenuStrip1;
            this.richTextBox_RealTimeCmd.Location = new System.Drawing.Point(302, 64);
            this.richTextBox_RealTimeCmd.Name = "richTextBox_RealTimeCmd";
            this.richTextBox_RealTimeCmd.Size = new System.Drawing.Size(283, 329);
            this.richTextBox_RealTimeCmd.TabIndex = 5;
            this.richTextBox_RealTimeCmd.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(14, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(245, 23);
            this.label2.TabIndex = 6;
            this.label2.Text = "调入命令列表";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(299, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(281, 23);
            this.label3.TabIndex = 6;
            this.label3.Text = "实时命令列表";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button_SendAllCmd
            // 
            this.button_SendAllCmd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_SendAllCmd.Location = new System.Drawing.Point(471, 432);
            this.button_SendAllCmd.Name = "button_SendAllCmd";
            this.button_SendAllCmd.Size = new System.Drawing.Size(107, 29);
            this.button_SendAllCmd.TabIndex = 7;
            this.button_SendAllCmd.Text = "全部发送";
            this.button_SendAllCmd.UseVisualStyleBackColor = true;
            this.button_SendAllCmd.Click += new System.EventHandler(this.button_SendAllCmd_Click);
            // 
            // button_SendLastLine
            // 
            this.button_SendLastLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_SendLastLine.Location = new System.Drawing.Point(302, 432);
            this.button_SendLastLine.Name = "button_SendLastLine";
            this.button_SendLastLine.Size = new System.Drawing.Size(106, 29);
            this.button_SendLastLine.TabIndex = 7;
            this.button_SendLastLine.Text = "发送最后一行";
            this.button_SendLastLine.UseVisualStyleBackColor = true;
            this.button_SendLastLine.Click += new System.EventHandler(this.button_SendLastLine_Click);
            // 
            // richTextBox_Msg
            // 
            this.richTextBox_Msg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox_Msg.Location = new System.Drawing.Point(12, 470);
            this.richTextBox_Msg.Name = "richTextBox_Msg";
            this.richTextBox_Msg.Size = new System.Drawing.Size(471, 185);
            this.richTextBox_Msg.TabIndex = 8;
            this.richTextBox_Msg.Text = "";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.发送光标处命令ToolStripMenuItem,
            this.发送最后一条命令ToolStripMenuItem,
            this.发送所有命令ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(167, 70);
            // 
            // 发送最后一条命令ToolStripMenuItem
            // 
            this.发送最后一条命令ToolStripMenuItem.Name = "发送最后一条命令ToolStripMenuItem";
            this.发送最后一条命令ToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.发送最后一条命令ToolStripMenuItem.Text = "发送最后一条命令";
            this.发送最后一条命令ToolStripMenuItem.Click += new System.EventHandler(this.发送最后一条命令ToolStripMenuItem_Click);
            // 
            // 发送光标处命令ToolStripMenuItem
            // 
            this.发送光标处命令ToolStripMenuItem.Name = "发送光标处命令ToolStripMenuItem";
            this.发送光标处命令ToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.发送光标处命令ToolStripMenuItem.Text = "发送光标处命令";
            this.发送光标处命令ToolStripMenuItem.Click += new System.EventHandler(this.发送光标处命令ToolStripMenuItem_Click);
            // 
            // 发送所有命令ToolStripMenuItem
            // 
            this.发送所有命令ToolStripMenuItem.Name = "发送所有命令ToolStripMenuItem";
            this.发送所有命令ToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.发送所有命令ToolStripMenuItem.Text = "发送所有命令";
            this.发送所有命令ToolStripMenuItem.Click += new System.EventHandler(this.发送所有命令ToolStripMenuItem_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(361, 397);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(148, 29);
            this.button1.TabIndex = 7;
            this.button1.Text = "发送光标处命令";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FormAI3204
            // 
            this.ClientSize = new System.Drawing.Size(595, 667);
            this.Controls.Add(this.richTextBox_Msg);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button_SendAllCmd);
            this.Controls.Add(this.button_SendLastLine);
            this.Controls.Add(this.richTextBox_RealTimeCmd);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_SelectFile);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox_FileName);
            this.Controls.Add(this.button_init);
            this.Controls.Add(this.button_Exit);
            this.Controls.Add(this.button_Send);
            this.Controls.Add(this.button_LoadFile);
            this.Controls.Add(this.richTextBox_LoadCmd);
            this.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "FormAI3204";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
