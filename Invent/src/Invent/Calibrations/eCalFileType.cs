/*
 * Lists the three calibration file kinds, User, History and Stock, numbered 0 to 2.
 */
namespace Invent.Calibrations
{
    public enum eCalFileType { User, History, Stock }
}
