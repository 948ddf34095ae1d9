using System;

namespace ZALRIVIA.Selsadex
{
    /// <summary>
    /// I2C bit-banged on the PC's parallel port: SCL on D0 and SDA on D1 of the data register,
    /// SDA read back on the ACK status line. A line bit of 1 releases the line.
    /// </summary>
    public class PCDB25I2CPort : I2CPortBase
    {
        const int DataPort = 0x378;
        const int StatusPort = 0x379;
        const Byte SclBit = 0x01;
        const Byte SdaBit = 0x02;
        const Byte SdaInBit = 0x40;

        Byte _lines = SclBit | SdaBit;

        void SetLine(Byte bit, bool high)
        {
            _lines = high ? (Byte)(_lines | bit) : (Byte)(_lines & ~bit);
            PortIO.Output(DataPort, _lines);
        }

        bool SdaHigh()
        {
            return (PortIO.Input(StatusPort) & SdaInBit) != 0;
        }

        void Clock()
        {
            SetLine(SclBit, true);
            SetLine(SclBit, false);
        }

        // One clock with SDA released; true when SDA reads high while SCL is high.
        bool ClockIn()
        {
            SetLine(SclBit, true);
            bool high = SdaHigh();
            SetLine(SclBit, false);
            return high;
        }

        public override int Init()
        {
            SetLine(SclBit, true);
            SetLine(SdaBit, true);
            if (!SdaHigh())
            {
                _errorMsg = "SDA线不能释放为高电平!";
                return -1;
            }
            return 0;
        }

        public override void Start()
        {
            SetLine(SdaBit, true);
            SetLine(SclBit, true);
            SetLine(SdaBit, false);
            SetLine(SclBit, false);
        }

        public override void Stop()
        {
            SetLine(SdaBit, false);
            SetLine(SclBit, true);
            SetLine(SdaBit, true);
        }

        protected override bool WriteByte(Byte data)
        {
            for (int i = 7; i >= 0; i--)
            {
                SetLine(SdaBit, ((data >> i) & 1) != 0);
                Clock();
            }
            SetLine(SdaBit, true);
            return !ClockIn();
        }

        protected override Byte ReadByte(bool ack)
        {
            int data = 0;
            SetLine(SdaBit, true);
            for (int i = 0; i < 8; i++)
            {
                data = (data << 1) | (ClockIn() ? 1 : 0);
            }
            SetLine(SdaBit, !ack);
            Clock();
            SetLine(SdaBit, true);
            return (Byte)data;
        }
    }
}
