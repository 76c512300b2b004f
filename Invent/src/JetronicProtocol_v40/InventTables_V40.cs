/*
 * Describes the calibration table area as a list of 25 InventTableDesc entries, Id 0 to 24, each
 * with a Name, Count, SizeX, SizeY and Offset. Tables are packed back to back in Id order, so each
 * Offset equals the previous Offset plus that entry's Count × SizeX × SizeY. Every entry here has
 * Count = 1. The constants give the area's total size and its split into 64-unit blocks, and the
 * packed tables fit inside it.
 */
using System.Collections.Generic;

namespace JetronicProtocol_v40
{
    /// <summary>
    /// Entries are added in Id order from 0, so a descriptor's list position equals its Id as
    /// constructed.
    /// </summary>
    public class InventTables_v40 : List<Invent.Calibrations.InventTableDesc>
    {
        /// <summary>
        /// A literal equal to BlockCount × BlockSize = 28 × 64 = 1792. The last table, IdleRpm,
        /// starts at 1724 and takes 16, so the packed tables end at 1740 and the final 52 units
        /// hold no table. The literal has to be kept equal to BlockCount × BlockSize by hand.
        /// </summary>
        public const int TotalSize = 1792;
        /// <summary>
        /// Counts 64-unit blocks in TotalSize, not tables, since the constructor adds 25 tables.
        /// </summary>
        public const int BlockCount = 28;
        /// <summary>
        /// Same value, 64, as ProtocolConstants.TABLES_BLOCK_SIZE.
        /// </summary>
        public const int BlockSize = 64;
        
        /// <summary>
        /// Builds the list, with Offsets as running sums of footprints. Two-dimensional tables take
        /// SizeX × SizeY: DefaultCltConv at 40 takes 16 × 6 = 96, so DefaultIatConv starts at 136;
        /// after another 96, DefaultInjLag starts at 232, and its 8 × 8 = 64 puts DefaultInjFlow at
        /// 296. The five 16 × 16 tables (SensorAfsEmulator, InjVe3d, InjLambdaMult3d, IgnAngle3d1,
        /// IgnAngle3d2) each take 256, for example InjVe3d 612 + 256 = 868. Changing any size
        /// shifts every later Offset.
        /// </summary>
        public InventTables_v40()
        {
			//     GridRpm8IdleAngle
			// prgIndex_GridRpm16Size = 1
			Add(new Invent.Calibrations.InventTableDesc { 
				Name = "GridRpm8IdleAngle", 
				Id = 0,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 0
			});
			//     GridRpm16
			// prgIndex_sDefaultAirTCorrSize = 1

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "GridRpm16",
				Id = 1,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 8
			});
			//     sDefaultAirTCorr
			// prgIndex_DefaultCltConVSize = 1
			// prgIndex_DefaultCltConRSize = 1
			// prgIndex_DefaultCltConAmpSize = 1
			// prgIndex_DefaultCltConOffsSize = 1
			// prgIndex_DefaultCltConLimitSzie = 1

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "sDefaultAirTCorr",
				Id = 2,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 24
			});
			
			//    DefaultCltConV, DefaultCltConR, DefaultCltConAmp, DefaultCltConOffs, DefaultCltConLimit
			// prgIndex_DefaultIatConVSize = 1
			// prgIndex_DefaultIatConRSize = 1
			// prgIndex_DefaultIatConAmpSize = 1
			// prgIndex_DefaultIatConOffsSize = 1
			// prgIndex_DefaultIatConLimitSize = 1

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "DefaultCltConv",
				Id = 3,
				Count = 1,
				SizeX = 16,
				SizeY = 6,
				Offset = 40
			});

			//    DefaultIatConV, DefaultIatConR, DefaultIatConAmp, DefaultIatConOffs, DefaultIatConLimit
			// prgIndex_DefaultInjLagSize = 8

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "DefaultIatConv",
				Id = 4,
				Count = 1,
				SizeX = 16,
				SizeY = 6,
				Offset = 136
			});
			//    DefaultInjLag
			// prgIndex_DefaultInjFlowSize = 1

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "DefaultInjLag",
				Id = 5,
				Count = 1,
				SizeX = 8,
				SizeY = 8,
				Offset = 232
			});
			//    DefaultInjFlow				
			// prgIndex_SensorCltConvSize = 1
			// prgIndex_SensorCltRSize = 1
			// prgIndex_SensorCltAmpSize = 1
			// prgIndex_SensorCltOffsSize = 1
			// prgIndex_SensorCltLimitSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "DefaultInjFlow",
				Id = 6,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 296
			});
			//    SensorCltConv, SensorCltR, SensorCltAmp, SensorCltOffs, SensorCltlimit, 
			// prgIndex_SensorIatConvSize = 1
			// prgIndex_SensorIatRSize = 1
			// prgIndex_SensorIatAmpSize = 1
			// prgIndex_SensorIatOffsSize = 1
			// prgIndex_SensorIatLimitSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "SensorCltConv",
				Id = 7,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 304
			});
			//    SensorIatConv, SensorIatR, SensorIatAmp, SensorIatOffs, SensorIatlimit,
			// prgIndex_SensorAirChargeHeatSoakSize = 1

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "SensorIatConv",
				Id = 8,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 320
			});
			//    SensorAirChargeHeatSoak
			// prgIndex_SensorAfsEmulatorSize = 1				

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "SensorAirChargeHeatSoak",
				Id = 9,
				Count = 1,
				SizeX = 12,
				SizeY = 1,
				Offset = 336
			});
			//    SensorAfsEmulator
			// prgIndex_SensorThrottle100kpaSize = 1

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "SensorAfsEmulator",
				Id = 10,
				Count = 1,
				SizeX = 16,
				SizeY = 16,
				Offset = 348
			});
			//    SensorThrottle100kpa
			// prgIndex_InjVe3dSize = 1				

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "SensorThrottle100kpa",
				Id = 11,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 604
			});
			//    InjVe3d
			// prgIndex_InjLambdaMult3dSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "InjVe3d",
				Id = 12,
				Count = 1,
				SizeX = 16,
				SizeY = 16,
				Offset = 612
			});
			//    InjLambdaMult3d
			// prgIndex_InjLagSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "InjLambdaMult3d",
				Id = 13,
				Count = 1,
				SizeX = 16,
				SizeY = 16,
				Offset = 868
			});
			//    InjLag
			// prgIndex_InjTransientByRpmSize = 1			

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "InjLag",
				Id = 14,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 1124
			});
			//    InjTransientByRpm
			// prgIndex_InjCltCorrSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "InjTransientByRpm",
				Id = 15,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 1132
			});
			//    InjCltCorr
			// prgIndex_IgnAngle3d1Size = 1				

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "InjCltCorr",
				Id = 16,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 1140
			});
			//    IgnAngle3d1
			// prgIndex_IgnAngle3d2Size = 1				

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "IgnAngle3d1",
				Id = 17,
				Count = 1,
				SizeX = 16,
				SizeY = 16,
				Offset = 1156
			});
			//    IgnAngle3d2
			// prgIndex_sIgnIdleAngleSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "IgnAngle3d2",
				Id = 18,
				Count = 1,
				SizeX = 16,
				SizeY = 16,
				Offset = 1412
			});
			//    sIgnIdleAngle
			// prgIndex_sIgnCltCorrSize = 1				

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "sIgnIdleAngle",
				Id = 19,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 1668
			});
			//    sIgnCltCorr
			// prgIndex_sIgnChargeTCorrSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "sIgnCltCorr",
				Id = 20,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 1676
			});
			//    sIgnChargeTCorr
			// prgIndex_DwellByVoltSize = 1				

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "sIgnChargeTCorr",
				Id = 21,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 1692
			});
			//    DwellByVolt
			// prgIndex_DwellByRpmSize = 1	

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "DwellByVolt",
				Id = 22,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 1708
			});
			//    DwellByRpm
			// prgIndex_IdleRpmSize = 1				

			Add(new Invent.Calibrations.InventTableDesc {
				Name = "DwellByRpm",
				Id = 23,
				Count = 1,
				SizeX = 8,
				SizeY = 1,
				Offset = 1716
			});
			//    IdleRpm	
			
			Add(new Invent.Calibrations.InventTableDesc {
				Name = "IdleRpm",
				Id = 24,
				Count = 1,
				SizeX = 16,
				SizeY = 1,
				Offset = 1724
			});
			
		}
	}

}
