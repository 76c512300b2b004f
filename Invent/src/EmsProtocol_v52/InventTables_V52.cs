/*
 * Describes how the calibration table area is laid out: a list of 53 InventTableDesc entries, Id 0
 * to 52, each giving a table's Name, Id, Count, SizeX, SizeY and Offset. Entries are added in
 * ascending Id and Offset order and packed back to back, so every Offset equals the previous
 * entry's Offset plus that entry's footprint of Count × SizeX × SizeY. The constants give the size
 * of the whole area and its division into equal blocks, and the packed tables fit inside that area
 * with room left at the end.
 */
using System.Collections.Generic;

namespace EmsProtocol_v52
{
    /// <summary>
    /// Because entries are added in Id order starting at 0, a descriptor's position in this list
    /// equals its Id as constructed, so indexing by position and looking up by Id give the same
    /// entry until the list is modified.
    /// </summary>
    public class InventTables_v52 : List<Invent.Calibrations.InventTableDesc>
    {
        /// <summary>
        /// Size of the whole area, written as a literal that equals BlockCount × BlockSize = 51 ×
        /// 64 = 3264. The last table, ProtectionRpmLimitPerGear, starts at 3221 and takes 1 × 6 × 1
        /// = 6, so the packed tables end at 3227 and the final 37 units hold no table. Any new or
        /// enlarged table has to end at or before 3264, and this literal has to be updated by hand
        /// if either block constant changes.
        /// </summary>
        public const int TotalSize = 3264;
        /// <summary>
        /// Counts 64-unit blocks, not tables, since the constructor adds 53 tables. The same
        /// constant also supplies the Id of the AtLinePressureByTemp entry, which comes out as 51
        /// and so continues the 50, 51, 52 sequence only while BlockCount stays 51. Changing
        /// BlockCount therefore also changes that table's Id.
        /// </summary>
        public const int BlockCount = 51;
        /// <summary>
        /// Size of one block; TotalSize is meant to be a whole number of these, 51 of them here.
        /// </summary>
        public const int BlockSize = 64;

        /// <summary>
        /// Fills the list with Ids running 0 to 52 and Offsets as running sums of footprints. For
        /// example, InjVe3d starts at 149 and takes 2 × 16 × 16 = 512, so InjLambdaMult3d starts at
        /// 661; that one takes 2 × 12 × 16 = 384, so sInjAngle3d starts at 1045. Inserting,
        /// removing or resizing any entry shifts every later Offset, so all following entries have
        /// to be recomputed together. Entries with Count = 2 reserve twice the space of a single
        /// SizeX × SizeY table.
        /// </summary>
        public InventTables_v52()
        {
            //prgIndex_GridRpm8IdleAngleSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "GridRpm8IdleAngle",
                Id = 0,
                Count = 1,
                SizeX = 8,
                SizeY = 1,
                Offset = 0
            });
            // prgIndex_GridRpm16Size = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "GridRpm16",
                Id = 1,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 8
            });
            // prgIndex_GridRpm12Size = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "GridRpm12",
                Id = 2,
                Count = 1,
                SizeX = 12,
                SizeY = 1,
                Offset = 24
            });
            // prgIndex_GridRpmBoostSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "GridRpmBoost",
                Id = 3,
                Count = 1,
                SizeX = 12,
                SizeY = 1,
                Offset = 36
            });
            // prgIndex_sDefaultAirTCorrSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sDefaultAirTCorr",
                Id = 4,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 48
            });
            // SensorCltConv through SensorOilTConv are four single 16 × 1 tables at 64, 80, 96 and
            // 112. SensorThrottle100kpa is only 9 wide, so the next start is 128 + 9 = 137, and
            // SensorAirChargeHeatSoak then ends at 137 + 12 = 149; from there on, starts are no
            // longer multiples of 16. Further down, InjLag starts at 1429 with Count = 2 and SizeX
            // = 8, ending at 1445. Single-row tables keep SizeY = 1 so the same footprint formula
            // holds for them.
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "SensorCltConv",
                Id = 5,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 64
            });
            // prgIndex_SensorCltConvSize = 1
            // prgIndex_SensorCltRSize = 1
            // prgIndex_SensorCltAmpSize = 1
            // prgIndex_SensorCltOffsSize = 1
            // prgIndex_SensorCltLimitSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "SensorIatConv",
                Id = 6,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 80
            });
            //    SensorCltConv, SensorCltR, SensorCltAmp, SensorCltOffs, SensorCltlimit,
            // prgIndex_SensorIatConvSize = 1
            // prgIndex_SensorIatRSize = 1
            // prgIndex_SensorIatAmpSize = 1
            // prgIndex_SensorIatOffsSize = 1
            // prgIndex_SensorIatLimitSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "SensorFuelTConv",
                Id = 7,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 96
            });
            //    SensorIatConv, SensorIatR, SensorIatAmp, SensorIatOffs, SensorIatlimit,
            // prgIndex_SensorFuelTConvSize = 1
            // prgIndex_SensorFuelTRSize = 1
            // prgIndex_SensorFuelTAmpSize = 1
            // prgIndex_SensorFuelTOffsSize = 1
            // prgIndex_SensorFuelTLimitSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "SensorOilTConv",
                Id = 8,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 112
            });
            //    SensorFuelTConv, SensorFuelTR, SensorFuelTAmp, SensorFuelTOffs, SensorFuelTlimit,
            // prgIndex_SensorOilTConvSize = 1
            // prgIndex_SensorOilTRSize = 1
            // prgIndex_SensorOilTAmpSize = 1
            // prgIndex_SensorOilTOffsSize = 1
            // prgIndex_SensorOilTLimitSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "SensorThrottle100kpa",
                Id = 9,
                Count = 1,
                SizeX = 9,
                SizeY = 1,
                Offset = 128
            });
            //    SensorOilTConv, SensorOilTR, SensorOilTAmp, SensorOilTOffs, SensorOilTlimit,
            // prgIndex_SensorThrottle100kpaSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "SensorAirChargeHeatSoak",
                Id = 10,
                Count = 1,
                SizeX = 12,
                SizeY = 1,
                Offset = 137
            });
            //    SensorAirChargeHeatSoak      
            // prgIndex_InjVe3dSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "InjVe3d",
                Id = 11,
                Count = 2,
                SizeX = 16,
                SizeY = 16,
                Offset = 149
            });
            // prgIndex_InjLambdaMult3dSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "InjLambdaMult3d",
                Id = 12,
                Count = 2,
                SizeX = 12,
                SizeY = 16,
                Offset = 661
            });
            // prgIndex_InjAngle3dSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sInjAngle3d",
                Id = 13,
                Count = 2,
                SizeX = 12,
                SizeY = 16,
                Offset = 1045
            });
            // prgIndex_InjLagSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "InjLag",
                Id = 14,
                Count = 2,
                SizeX = 8,
                SizeY = 1,
                Offset = 1429
            });
            // prgIndex_InjTransientByRpmSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "InjTransientByRpm",
                Id = 15,
                Count = 2,
                SizeX = 9,
                SizeY = 1,
                Offset = 1445
            });
            // prgIndex_InjFlowCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "InjFlowCorr",
                Id = 16,
                Count = 2,
                SizeX = 12,
                SizeY = 1,
                Offset = 1463
            });
            // prgIndex_InjCltCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "InjCltCorr",
                Id = 17,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 1487
            });
            // prgIndex_InjPerCylCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sInjPerCylCorr",
                Id = 18,
                Count = 2,
                SizeX = 8,
                SizeY = 1,
                Offset = 1519
            });
            // prgIndex_InjFuelTCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sInjFuelTCorr",
                Id = 19,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 1535
            });
            // prgIndex_InjFuelPCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sInjFuelPCorr",
                Id = 20,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 1567
            });
            // prgIndex_InjFuelPLagCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sInjFuelPLagCorr",
                Id = 21,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 1599
            });
            // prgIndex_IgnAngle3dSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sIgnAngle3d",
                Id = 22,
                Count = 2,
                SizeX = 16,
                SizeY = 16,
                Offset = 1631
            });
            // prgIndex_sIgnIdleAngleSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sIgnIdleAngle",
                Id = 23,
                Count = 2,
                SizeX = 8,
                SizeY = 1,
                Offset = 2143
            });
            // prgIndex_sIgnCltCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sIgnCltCorr",
                Id = 24,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 2159
            });
            // prgIndex_sIgnChargeTCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sIgnChargeTCorr",
                Id = 25,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 2191
            });
            // prgIndex_sIgnAccelCorrByRpmSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sIgnAccelCorrByRpm",
                Id = 26,
                Count = 2,
                SizeX = 9,
                SizeY = 1,
                Offset = 2223
            });
            // prgIndex_sIgnPerCylCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sIgnPerCylCorr",
                Id = 27,
                Count = 2,
                SizeX = 8,
                SizeY = 1,
                Offset = 2241
            });
            // prgIndex_sIgnPerGearCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sIgnPerGearCorr",
                Id = 28,
                Count = 2,
                SizeX = 6,
                SizeY = 1,
                Offset = 2257
            });
            // prgIndex_DwellByVoltSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "DwellByVolt",
                Id = 29,
                Count = 1,
                SizeX = 8,
                SizeY = 1,
                Offset = 2269
            });
            // prgIndex_DwellByRpmSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "DwellByRpm",
                Id = 30,
                Count = 1,
                SizeX = 9,
                SizeY = 1,
                Offset = 2277
            });
            // prgIndex_KnockGainSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "KnockGain",
                Id = 31,
                Count = 1,
                SizeX = 9,
                SizeY = 1,
                Offset = 2286
            });
            // prgIndex_BoostBaseDutySize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "BoostBaseDuty",
                Id = 32,
                Count = 2,
                SizeX = 12,
                SizeY = 1,
                Offset = 2295
            });
            // prgIndex_BoostTargetByRpmSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "BoostTargetByRpm",
                Id = 33,
                Count = 2,
                SizeX = 12,
                SizeY = 1,
                Offset = 2319
            });
            // prgIndex_BoostTargetLimitByTpsSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "BoostTargetLimitByTps",
                Id = 34,
                Count = 2,
                SizeX = 11,
                SizeY = 1,
                Offset = 2343
            });
            // prgIndex_sBoostBaseDutyPerGearCorrSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sBoostBaseDutyPerGearCorr",
                Id = 35,
                Count = 2,
                SizeX = 6,
                SizeY = 1,
                Offset = 2365
            });
            // prgIndex_BoostTargetLimitPerGearSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "BoostTargetLimitPerGear",
                Id = 36,
                Count = 2,
                SizeX = 6,
                SizeY = 1,
                Offset = 2377
            });
            // prgIndex_DbwMaxPosLimitByRpmSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "DbwMaxPosLimitByRpm",
                Id = 37,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 2389
            });
            // prgIndex_DbwMinPosLimitByRpmSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "DbwMinPosLimitByRpm",
                Id = 38,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 2421
            });
            // prgIndex_DbwRpmLimitSize = 2
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "DbwRpmLimit",
                Id = 39,
                Count = 2,
                SizeX = 16,
                SizeY = 1,
                Offset = 2437
            });
            // prgIndex_IdleRpmSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "IdleRpm",
                Id = 40,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 2469
            });
            // prgIndex_sMethanolInjCorrSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sMethanolInjCorr",
                Id = 41,
                Count = 1,
                SizeX = 12,
                SizeY = 1,
                Offset = 2485
            });
            // prgIndex_sMethanolAngleCorrSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sMethanolAngleCorr",
                Id = 42,
                Count = 1,
                SizeX = 12,
                SizeY = 1,
                Offset = 2497
            });
            // prgIndex_FlexFuelInjCorrSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "FlexFuelInjCorr",
                Id = 43,
                Count = 1,
                SizeX = 11,
                SizeY = 1,
                Offset = 2509
            });
            // prgIndex_sFlexFuelAngleCorrSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sFlexFuelAngleCorr",
                Id = 44,
                Count = 1,
                SizeX = 11,
                SizeY = 1,
                Offset = 2520
            });
            // prgIndex_sVvt1Angle3dSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sVvt1Angle3d",
                Id = 45,
                Count = 1,
                SizeX = 12,
                SizeY = 16,
                Offset = 2531
            });
            // prgIndex_sVvt2Angle3dSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "sVvt2Angle3d",
                Id = 46,
                Count = 1,
                SizeX = 12,
                SizeY = 16,
                Offset = 2723
            });
            // prgIndex_OutputPwmTable3dSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "OutputPwmTable3d",
                Id = 47,
                Count = 1,
                SizeX = 12,
                SizeY = 16,
                Offset = 2915
            });
            // prgIndex_AtShiftPoints3dSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "AtShiftPoints3d",
                Id = 48,
                Count = 1,
                SizeX = 11,
                SizeY = 6,
                Offset = 3107
            });
            // prgIndex_AtOilTConvSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "AtOilTConv",
                Id = 49,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 3173
            });
            // prgIndex_AtLinePressureByLoadSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "AtLinePressureByLoad",
                Id = 50,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 3189
            });
            // prgIndex_AtLinePressureByTempSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "AtLinePressureByTemp",
                Id = BlockCount,
                Count = 1,
                SizeX = 16,
                SizeY = 1,
                Offset = 3205
            });
            // prgIndex_ProtectionRpmLimitPerGearSize = 1
            Add(new Invent.Calibrations.InventTableDesc
            {
                Name = "ProtectionRpmLimitPerGear",
                Id = 52,
                Count = 1,
                SizeX = 6,
                SizeY = 1,
                Offset = 3221
            });
        }
    }
}
