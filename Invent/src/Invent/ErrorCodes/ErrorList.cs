/*
 * Turns engine fault codes into short English messages for display, one fixed text per code.
 */
namespace Invent.ErrorCodes
{
    public static class ErrorList
    {
        /// <summary>
        /// Picks the message with a switch over the code and returns it, so each call builds
        /// nothing new.
        /// </summary>
        public static string Desc( EErrorCode key)
        {
            string value;
            switch (key)
            {
                // Each case sets one literal and breaks, so a new EErrorCode member needs its own
                // case here or it falls through to the default.
                case EErrorCode.MAP: value = "MAP sensor fail"; break;
                case EErrorCode.CKP: value = "Crankshaft position sensor fail"; break;
                case EErrorCode.CMP: value = "Camshaft position sensor fail"; break;
                case EErrorCode.DBW: value = "DBW system fail"; break;
                case EErrorCode.TDC: value = "TDC sensor fail"; break;
                case EErrorCode.CLT: value = "Engine temperature sensor fail"; break;
                case EErrorCode.OILP: value = "Oil pressure sensor fail"; break;
                case EErrorCode.FUELP: value = "Fuel pressure sensor fail"; break;
                case EErrorCode.LAMBDA: value = "Lambda sensor fail"; break;
                case EErrorCode.IAT: value = "Intake air temperature sensor fail"; break;
                case EErrorCode.FUELT: value = "Fuel temperature sensor fail"; break;
                case EErrorCode.OILT: value = "Oil temperature sensor fail"; break;
                case EErrorCode.VVT: value = "VVT system fail"; break;
                case EErrorCode.EGR: value = "EGR system fail"; break;
                // Any unlisted code, including an integer cast to EErrorCode, yields an empty
                // string instead of an exception.
                default: value = ""; break;
            }
            return value;
        }
    }
}
