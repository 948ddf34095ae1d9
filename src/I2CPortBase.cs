using System;

namespace ZALRIVIA.Selsadex
{
    /// <summary>
    /// An I2C master on one adapter. DevAdder is the 7-bit device address; Write and Read send it
    /// with the direction bit after Start, over the adapter's one-byte members.
    /// </summary>
    public abstract class I2CPortBase
    {
        protected int _devAdder;

        protected String _errorMsg = "";

        public int DevAdder
        {
            get { return _devAdder; }
            set { _devAdder = value; }
        }

        public String ErrorMsg
        {
            get { return _errorMsg; }
        }

        /// <summary>
        /// Negative on failure, with ErrorMsg set.
        /// </summary>
        public abstract int Init();

        /// <summary>
        /// START; a second Start without a Stop is a repeated START.
        /// </summary>
        public abstract void Start();

        public abstract void Stop();

        /// <summary>
        /// Clocks one byte out, MSB first, and returns true when the device ACKs it.
        /// </summary>
        protected abstract bool WriteByte(Byte data);

        /// <summary>
        /// Clocks one byte in, then sends ACK when ack is true, else NACK.
        /// </summary>
        protected abstract Byte ReadByte(bool ack);

        bool WriteAddress(int readBit)
        {
            if (WriteByte((Byte)((_devAdder << 1) | readBit)))
                return true;
            _errorMsg = "器件" + (_devAdder << 1).ToString("X2") + "无应答!";
            return false;
        }

        /// <summary>
        /// Sends the address with the write bit, then data. The count sent, or negative when the
        /// device gives no ACK.
        /// </summary>
        public int Write(Byte[] data)
        {
            if (!WriteAddress(0))
                return -1;
            for (int i = 0; i < data.Length; i++)
            {
                if (!WriteByte(data[i]))
                {
                    _errorMsg = "第" + (i + 1).ToString() + "个字节无应答!";
                    return -1;
                }
            }
            return data.Length;
        }

        /// <summary>
        /// Sends the address with the read bit, then fills data, ACKing each byte but the last.
        /// </summary>
        public int Read(Byte[] data)
        {
            if (!WriteAddress(1))
                return -1;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = ReadByte(i < data.Length - 1);
            }
            return data.Length;
        }
    }
}
