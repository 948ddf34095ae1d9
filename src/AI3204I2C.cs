/*
 * Turns a small text command language into I2C transactions on a pluggable port, runs them, and
 * keeps a text log of each step in _errorMsg. GetCmdFromText parses each line into a tagged byte
 * array ('w' write, 'd' delay, 'r' register read). LoadCmd or DoCmd(string,int) stores these
 * arrays in _cmdList, and DoOneCmd executes them in order. UsedPort must be set before Init or any
 * parsing, because parsing also rewrites the port's device address. Init, LoadCmd(path) and both
 * DoCmd overloads reset the log, so ErrorMsg reflects the latest of those calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace ZALRIVIA.Selsadex
{
    public class AI3204I2C
    {
        /// <summary>
        /// Device address sent to the port in Init; GetCmdFromText overwrites it with the address
        /// field of the last parsed w line shifted right by one.
        /// </summary>
        byte _i2CAddress = 0x18;

        I2CPortBase _usedPort = null;

        string _errorMsg = "";

        /// <summary>
        /// The constructor replaces this with the path under the AI3204File folder, and the
        /// FileName property can change it later.
        /// </summary>
        string _cmdfileName = Application.StartupPath + @"\TI3204.txt";

        /// <summary>
        /// Parsed commands as byte[] entries whose first byte is the lowercase tag; LoadCmd or
        /// DoCmd(string,int) fills it and DoCmd reads it.
        /// </summary>
        ArrayList _cmdList = new ArrayList();

        public AI3204I2C()
        {
            _cmdfileName = Application.StartupPath + @"\AI3204File\TI3204.txt";
        }

        public I2CPortBase UsedPort
        {
            get { return _usedPort; }
            set { _usedPort = value; }
        }

        public String FileName
        {
            set { _cmdfileName = value; }
            get { return _cmdfileName; }
        }

        public String ErrorMsg
        {
            get { return _errorMsg; }
        }

        /// <summary>
        /// Pushes the current address to the port and calls its Init, where a negative return
        /// counts as failure. The message overwrites the log rather than appending to it.
        /// </summary>
        public bool Init()
        {
            int ret;
            if (_usedPort != null)
            {
                _usedPort.DevAdder = _i2CAddress;
                ret = _usedPort.Init();
                if (ret < 0)
                {
                    _errorMsg = "端口初始化错误！";
                    return false;
                }
                else
                {
                    _errorMsg = "端口初始化成功!";
                    return true;
                }
            }
            else
            {
                _errorMsg = "请首先选择使用的端口!";
                return false;
            }
        }

        /// <summary>
        /// Hex dump from startIndex on, two digits per byte with single spaces between and none
        /// trailing; e.g. {0x77,0x0B,0x01} from index 1 gives "0B 01".
        /// </summary>
        String bytesToString(Byte[] data, int startIndex)
        {
            String desStr = "";
            for (int i = startIndex; i < data.Length; i++)
            {
                desStr += data[i].ToString("X2");
                if (i < (data.Length - 1))
                    desStr += " ";
            }
            return desStr;
        }

        /// <summary>
        /// Parses one text line into a tagged command, or returns null when the trimmed line has
        /// three or fewer characters or starts with another letter, so "d 5" yields null while "d
        /// 50" is kept. Fields are split on spaces or commas. Bad hex, a missing field or no
        /// UsedPort raises an exception to the caller. Each accepted line is echoed into _errorMsg.
        /// </summary>
        Byte[] GetCmdFromText(String line)
        {
            Byte[] desData = null;

            line = line.Trim();

            if (line.Length > 3)
            {
                String[] items = line.Split(new Char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                int i, j;
                switch (line[0])
                {
                    case 'w':
                    case 'W':
                        if (items.Length > 1)
                        {
                            // The tag takes the address field's slot, so the array is one shorter
                            // than items: "w 30 0B 01" gives {'w',0x0B,0x01}, sets DevAdder to
                            // 0x30>>1 = 0x18 and logs "w 30 0B 01".
                            desData = new byte[items.Length - 1];
                            desData[0] = (byte)'w';
                            _usedPort.DevAdder = Convert.ToByte(items[1], 16) >> 1;
                            _i2CAddress = (byte)_usedPort.DevAdder;
                            for (i = 1; i < desData.Length; i++)
                            {
                                desData[i] = Convert.ToByte(items[i + 1], 16);
                            }
                            _errorMsg += "w " + (UsedPort.DevAdder << 1).ToString("X2") + " " +
                                bytesToString(desData, 1) + "\r\n";
                        }
                        break;
                    case 'd':
                    case 'D':
                        // The delay is decimal and stored low byte first, so "d 500" gives
                        // {'d',0xF4,0x01}; DoOneCmd rebuilds it the same way.
                        desData = new byte[3];
                        desData[0] = (byte)'d';
                        j = Convert.ToInt16(items[1]);
                        desData[1] = (byte)(j & 0xff);
                        desData[2] = (byte)((j >> 8) & 0xff);
                        _errorMsg += "d " + j.ToString() + "\r\n";
                        break;
                    case 'r':
                    case 'R':
                        // The register is the third field, in hex. The second field is not parsed,
                        // so the read goes to whatever address the port last had.
                        desData = new byte[2];
                        desData[0] = (byte)'r';
                        desData[1] = Convert.ToByte(items[2], 16);
                        _errorMsg += "r " + (UsedPort.DevAdder << 1).ToString("X2") + " " +
                                bytesToString(desData, 1) + "\r\n";
                        break;                    
                }
            }
            return desData;
        }

        public bool LoadCmd(String cmdFileName)
        {
            int lineNo = 1;
            string line;
            StreamReader streamReader = null;
            Byte[] cmdData;

            _errorMsg = "";
            try
            {
                // The file is opened before the list is cleared, so an unreadable file leaves the
                // previous list intact; a parse error after this point leaves only the lines
                // before it.
                streamReader = new StreamReader(cmdFileName, System.Text.Encoding.Default);
                _cmdList.Clear();
                while ((line = streamReader.ReadLine()) != null)
                {
                    cmdData = GetCmdFromText(line);
                    if (cmdData != null)
                    {
                        _cmdList.Add(cmdData);
                    }
                    // Incremented after parsing, so when line N throws, the message still reports
                    // N.
                    lineNo++;
                }
            }
            catch (Exception ex)
            {
                _errorMsg += "发现错误,具体信息为:" + lineNo.ToString() + "行\r\n" + ex.ToString();
                return false;
            }
            finally
            {
                if (streamReader != null)
                    streamReader.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Uses the stored FileName. A missing file raises a message box instead of being logged,
        /// and ErrorMsg keeps its earlier text.
        /// </summary>
        public bool LoadCmd()
        {
            if (System.IO.File.Exists(_cmdfileName))
            {
                return LoadCmd(_cmdfileName);
            }
            else
            {
                MessageBox.Show("请先选择存在的命令文件！");
                return false;
            }
        }

        /// <summary>
        /// Runs one tagged command on the port and appends its outcome to the log; returns false
        /// only when Write or Read reports a negative length.
        /// </summary>
        bool DoOneCmd(Byte[] cmd)
        {
            int lenght;
            Byte[] data;

            switch ((char)cmd[0])
            {
                case 'w':
                    data = new Byte[cmd.Length - 1];
                    Array.Copy(cmd, 1, data, 0, data.Length);
                    // Each write is framed by its own Start and Stop, so consecutive w lines are
                    // separate transfers.
                    _usedPort.Start();
                    lenght = _usedPort.Write(data);
                    _usedPort.Stop();
                    if (lenght < 0)
                    {
                        _errorMsg += "发送命令错误,内容为:" + bytesToString(data, 0) + "," + _usedPort.ErrorMsg;
                        return false;
                    }
                    _errorMsg += "W:" + bytesToString(data, 0);
                    break;
                case 'd':
                    int delay = (cmd[2] << 8) | cmd[1];
                    // Sleeps on the calling thread, which from the form is the UI thread, so the
                    // window stops responding for the delay.
                    Thread.Sleep(delay);
                    _errorMsg += " 延时" + delay.ToString() + "毫秒";
                    break;
                case 'r':
                    data = new Byte[1];
                    data[0] = cmd[1];
                    // Writes the register byte, then issues Start again without Stop before
                    // reading one byte into the same buffer; a failed write still calls Stop
                    // before returning.
                    _usedPort.Start();
                    lenght = _usedPort.Write(data);
                    if (lenght < 0)
                    {
                        _errorMsg += "发送命令错误,内容为:" + bytesToString(data, 0) + "," + _usedPort.ErrorMsg;
                        _usedPort.Stop();
                        return false;
                    }
                    _usedPort.Start();
                    _errorMsg += "读取地址" + data[0].ToString("X2") + ":";
                    lenght = _usedPort.Read(data);
                    _usedPort.Stop();
                    if (lenght < 0)
                    {
                        _errorMsg += "读取命令错误,内容为:" + bytesToString(data, 0) + "," + _usedPort.ErrorMsg;
                        return false;
                    }
                    cmd = data;
                    _errorMsg += " 返回值= " + data[0].ToString("X2");
                    break;
            }
            _errorMsg += " ->完成!\r\n";
            return true;
        }

        /// <summary>
        /// Runs every stored command in order. A failing command only adds its error to the log,
        /// later commands still run, and the method always returns true.
        /// </summary>
        public bool DoCmd()
        {
            int cmdCount;
            Byte[] cmd;
            _errorMsg = "";
            if (_cmdList.Count > 0)
            {
                for (cmdCount = 0; cmdCount < _cmdList.Count; cmdCount++)
                {
                    cmd = (Byte[])_cmdList[cmdCount];
                    DoOneCmd(cmd);
                }
            }
            return true;
        }

        /// <summary>
        /// Parses the given text and runs either all of it or one command. lineIndex counts parsed
        /// commands, not text lines: a negative value runs all, an index in range runs that one,
        /// and a larger one runs the last, e.g. three commands with index 5 run index 2. Empty text
        /// runs nothing.
        /// </summary>
        public bool DoCmd(String linesCmd, int lineIndex)
        {
            _errorMsg = "";
            // Replaces whatever LoadCmd filled, so a later parameterless DoCmd runs these lines
            // rather than the file's.
            _cmdList.Clear();

            String[] cmdLines = linesCmd.Split(new Char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (cmdLines != null)
            {
                if (cmdLines.Length > 0)
                {
                    for (int j = 0; j < cmdLines.Length; j++)
                    {
                        Byte[] cmd1 = GetCmdFromText(cmdLines[j]);
                        if (cmd1 != null)
                            _cmdList.Add(cmd1);
                    }
                }
            }
            _errorMsg += "读取命令结束！\r\n";

            // From here the log holds execution output only; the parse echo is dropped.
            _errorMsg = "";

            if (lineIndex < 0)
                DoCmd();
            else
            {
                if (lineIndex < _cmdList.Count)
                {
                    DoOneCmd((Byte[])_cmdList[lineIndex]);
                }
                else if (_cmdList.Count > 0)
                    DoOneCmd((Byte[])_cmdList[_cmdList.Count - 1]);
            }
            return true;
        }
    }
}
