using System;

namespace ZALRIVIA.Selsadex
{
    /// <summary>
    /// Stand-in for the AIC3204 codec on the I2C bus, a device these machines lack: a slave at
    /// 7-bit address 0x18 with 256 byte registers. After its address with the write bit the first
    /// byte sets the register pointer and later bytes are stored from there; after its address
    /// with the read bit it returns the registers from the pointer. The pointer goes up by one
    /// each byte. Bus is the one bus that both adapter stand-ins reach.
    /// </summary>
    public class AIC3204Codec
    {
        public static readonly AIC3204Codec Bus = new AIC3204Codec();

        const int Address = 0x18;

        enum State { Idle, Address, Pointer, Writing, Reading }

        Byte[] _registers = new Byte[256];

        Byte _pointer;

        State _state = State.Idle;

        public void Start()
        {
            _state = State.Address;
        }

        public void Stop()
        {
            _state = State.Idle;
        }

        /// <summary>
        /// Takes a byte the master sends; true when the codec ACKs it.
        /// </summary>
        public bool Write(Byte data)
        {
            switch (_state)
            {
                case State.Address:
                    if ((data >> 1) != Address)
                    {
                        _state = State.Idle;
                        return false;
                    }
                    _state = (data & 1) != 0 ? State.Reading : State.Pointer;
                    return true;
                case State.Pointer:
                    _pointer = data;
                    _state = State.Writing;
                    return true;
                case State.Writing:
                    _registers[_pointer++] = data;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The next byte for the master, or 0xFF (a released line) when the codec is not read.
        /// </summary>
        public Byte Read()
        {
            if (_state != State.Reading)
                return 0xFF;
            return _registers[_pointer++];
        }
    }
}
