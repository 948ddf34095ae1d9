using System;

namespace ZALRIVIA.Selsadex
{
    /// <summary>
    /// I2C through the USB-to-I2C adapter; its driver library does the bus conditions and bytes.
    /// </summary>
    public class PCUSBI2CPort : I2CPortBase
    {
        public override int Init()
        {
            if (!UsbI2CDriver.Open())
            {
                _errorMsg = "没有找到USB转I2C适配器!";
                return -1;
            }
            return 0;
        }

        public override void Start()
        {
            UsbI2CDriver.Start();
        }

        public override void Stop()
        {
            UsbI2CDriver.Stop();
        }

        protected override bool WriteByte(Byte data)
        {
            return UsbI2CDriver.WriteByte(data);
        }

        protected override Byte ReadByte(bool ack)
        {
            return UsbI2CDriver.ReadByte(ack);
        }
    }
}
