/*
 * Read-only pair of an interface pin number and its pin type id. With no constructor or setters, a
 * default instance reads zero for both.
 */
namespace Velbebex.Automotive.Iso22900.Data
{
    public readonly struct InterfacePin
    {
        private readonly uint _pinNumber;

        private readonly uint _pinTypeId;

        public uint PinNumber
        {
            get
            {
                return this._pinNumber;
            }
        }

        public uint PinTypeId
        {
            get
            {
                return this._pinTypeId;
            }
        }
    }
}
