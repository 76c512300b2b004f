/*
 * Declares two zero-based code lists: EErrorCode has 14 members and EFlagCode has 7.
 */
namespace Invent.ErrorCodes
{
    public enum EErrorCode
    {
        MAP, CKP, CMP, DBW, TDC, CLT, OILP, FUELP, LAMBDA,
        IAT, FUELT, OILT, VVT, EGR
    }

    public enum EFlagCode { TCS, METHANOL, LAUNCH, IDLESW, FULLSW, EXTSW, ANTILAG }
}
