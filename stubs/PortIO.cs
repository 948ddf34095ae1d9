using System;

namespace ZALRIVIA.Selsadex
{
    /// <summary>
    /// Stand-in for the parallel-port I/O driver DLL and what hangs on the port, devices these
    /// machines lack. It models the I2C lines wired to the data register (SCL on D0, SDA on D1)
    /// and read back on the status register's ACK bit (0x40), with the codec stand-in on them.
    /// SDA is open drain: it reads low when the master or the codec pulls it low.
    /// </summary>
    public static class PortIO
    {
        static bool _scl = true;

        static bool _sda = true;

        static bool _codecLow;

        // A transfer that the codec has ACKed its address for.
        static bool _active;

        static bool _first;

        static bool _readMode;

        // The codec sends the current byte.
        static bool _sending;

        static bool _masterAck;

        // Clocks of the current byte so far; the ninth is the ACK clock.
        static int _bit;

        static int _shift;

        public static void Output(int address, Byte value)
        {
            bool scl = (value & 0x01) != 0;
            bool sda = (value & 0x02) != 0;
            if (_scl && scl && sda != _sda)
            {
                // SDA changes while SCL is high: falling is START, rising is STOP.
                _codecLow = false;
                _active = !sda;
                _first = true;
                _readMode = false;
                _sending = false;
                _bit = 0;
                _shift = 0;
                if (_active)
                    AIC3204Codec.Bus.Start();
                else
                    AIC3204Codec.Bus.Stop();
            }
            else if (_active && !_scl && scl)
            {
                bool line = sda && !_codecLow;
                if (_bit == 8)
                    _masterAck = !line;
                else if (!_sending)
                    _shift = (_shift << 1) | (line ? 1 : 0);
                _bit++;
            }
            else if (_active && _scl && !scl)
            {
                ClockFalls();
            }
            _scl = scl;
            _sda = sda;
        }

        public static Byte Input(int address)
        {
            return (Byte)(_sda && !_codecLow ? 0x40 : 0);
        }

        static void ClockFalls()
        {
            if (_bit < 8)
            {
                if (_sending)
                    _codecLow = ((_shift >> (7 - _bit)) & 1) == 0;
            }
            else if (_bit == 8)
            {
                _codecLow = !_sending && AIC3204Codec.Bus.Write((Byte)_shift);
                if (!_sending)
                {
                    _active = _codecLow;
                    _readMode = _first && (_shift & 1) != 0;
                    _first = false;
                }
            }
            else
            {
                // After the ACK clock: a NACK from the master ends the codec's sending.
                _active = !_sending || _masterAck;
                _sending = _active && _readMode;
                _bit = 0;
                _shift = _sending ? AIC3204Codec.Bus.Read() : 0;
                _codecLow = _sending && (_shift & 0x80) == 0;
            }
        }
    }
}
