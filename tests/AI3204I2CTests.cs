/*
 * Checks command-file parsing and how a write that draws no ACK is reported on both adapters, with
 * the port's own error carried into the job's message.
 */
using System;
using System.IO;
using Xunit;

namespace ZALRIVIA.Selsadex.Tests
{
    /// <summary>
    /// The rules the jobs rest on: parsing a file, and a device that does not answer.
    /// </summary>
    public class AI3204I2CTests
    {
        [Fact]
        public void LoadCmdListsLinesAndNamesTheBadLine()
        {
            String path = Path.Combine(Path.GetTempPath(), "ai3204-parse.txt");
            AI3204I2C port = new AI3204I2C { UsedPort = new PCUSBI2CPort() };
            // The test expects the commas and capital W here to come back as the lowercase,
            // space-separated line.
            File.WriteAllText(path, "W,30,00,01\r\nd 300\r\n");
            Assert.True(port.LoadCmd(path));
            Assert.Equal("w 30 00 01\r\nd 300\r\n", port.ErrorMsg);
            File.WriteAllText(path, "w 30 00 01\r\nr 30 zz\r\n");
            Assert.False(port.LoadCmd(path));
            Assert.StartsWith("w 30 00 01\r\n发现错误,具体信息为:2行", port.ErrorMsg);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void WrongDeviceAddressIsReported(int portType)
        {
            I2CPortBase usedPort = portType == 0 ? (I2CPortBase)new PCDB25I2CPort() : new PCUSBI2CPort();
            AI3204I2C port = new AI3204I2C { UsedPort = usedPort };
            port.DoCmd("w 32 05 01", -1);
            Assert.NotEqual("", usedPort.ErrorMsg);
            Assert.Equal("发送命令错误,内容为:05 01," + usedPort.ErrorMsg, port.ErrorMsg);
        }
    }
}
