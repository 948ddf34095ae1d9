using System;

namespace ZALRIVIA.Selsadex
{
    /// <summary>
    /// Stand-in for the USB-to-I2C adapter's driver library, a device these machines lack: the
    /// adapter is always there and its bus reaches the codec stand-in.
    /// </summary>
    public static class UsbI2CDriver
    {
        public static bool Open()
        {
            return true;
        }

        public static void Start()
        {
            AIC3204Codec.Bus.Start();
        }

        public static void Stop()
        {
            AIC3204Codec.Bus.Stop();
        }

        public static bool WriteByte(Byte data)
        {
            return AIC3204Codec.Bus.Write(data);
        }

        public static Byte ReadByte(bool ack)
        {
            return AIC3204Codec.Bus.Read();
        }
    }
}
