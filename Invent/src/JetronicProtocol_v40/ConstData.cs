/*
 * Defines the byte layouts of two parameter blocks, ParamStruct at 58 bytes and ParamStruct2 at 42
 * bytes, and the transient, VVT and test-mode types they use. It also defines eTableId, which
 * numbers the calibration tables 0 to 52 in declaration order. With Pack = 1, each field's offset
 * is the sum of the sizes before it, so inserting, removing or resizing a field shifts every later
 * field. ParamStruct2 embeds TTransient from EmsProtocol_v52 through the using directive.
 */
using System;
using System.Runtime.InteropServices;
using EmsProtocol_v52;

namespace JetronicProtocol_v40
{
    /// <summary>
    /// Marshals to 58 bytes. TPS_0 lands at offset 5 and TPS_100 at offset 29, both odd, which Pack
    /// = 1 allows without padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ParamStruct
    {
        public byte CylCount;
        public sbyte InjEndAngle;
        /// <summary>
        /// Each option field is a single byte typed as an option enum, so it holds a raw value such
        /// as 5 that need not equal any one member.
        /// </summary>
        public OptionStruct Option;
        public OptionStruct2 Option2;
        public OptionStruct3 Option3;

        public UInt16 TPS_0;
        /// <summary>
        /// At 0.5% per step, raw 40 means 20%, and the byte maximum 255 means 127.5%.
        /// </summary>
        public byte CrankColdEnrich;  //0...128 by 0.5%
        public sbyte CrankInjCorr;
        public byte PhhRpmOn;   //200...16000 by 4
        public byte InjCC;
        public byte IdleDefPosAdd;  //stepper max

        public sbyte AfrControlTemp;
        public byte AfterStartEnrich; //stepper max, 5%
        public byte IdleManualPos; //0..100[%]);
        public byte IdleKp;
        public byte IdleKi;
        public byte IdleKd;
        public byte IdleMinPos0;
        public byte NarrowbandStep;  //n*5 [%]
        public byte IdleMinPos60;  // -1.6...+6 by 0.1[%])
        public byte IdlePickupAddRpm;  //100...1000 by 5
        public sbyte InjAdd;

        public byte IdleStartPos; //stepper max
        public byte IdleStartPosColdAdd; //50...350 by 2
        public byte IdleAfterStartPosAdd60;  //stepper max
        public byte EngineBrakingReduction;  //0...100[%]
        //------------------
        public byte PhhRpmOff; //20...3200 bay 4
        public byte IdlePickupAddPos; //0...20
        public UInt16 TPS_100;
        /// <summary>
        /// In steps of 0.1 L, raw 18 stands for 1.8 L, and one byte tops out at 25.5 L.
        /// </summary>
        public byte EngineDisplacement; //12...75 by 0.1л

        public byte IdleAfterStartPosAdd0;   //stepper max
        public byte IdleAcCorrRpm; //50...250 by 5
        public byte __IdleStartPosAdd;
        public byte PhhDelay;

        /// <summary>
        /// RpmLimit and InjectorSize are 16-bit fields at offsets 36 and 38, copied in the host's
        /// byte order.
        /// </summary>
        public UInt16 RpmLimit;
        public UInt16 InjectorSize;
        public sbyte InjMultCorr;
        //-------------------
        public byte CltSelect;
        public byte SyncMode;   //off/on
        public byte MapSelect;  //0..5
        public byte IdleEngineBrakingReduction;  //0...100[%]
        /// <summary>
        /// _free2 holds offset 45, so IatSelect and every field after it keep their positions.
        /// </summary>
        public byte _free2;
        public byte IatSelect;
        public byte BasePreset;  //EGasBasePreset
        public byte InjSelect;

        public byte IdleAcCorrInput;
        public byte IdleAcCorrOn;
        public byte IdleAcCorrOff;
        public byte IdleAtCorrInput;
        public byte IdleAtCorrOn;
        public byte IdleAtCorrOff;
        public byte NarrowbandShift;
        public byte NarrowbandRespTimeIdle;
        public byte NarrowbandRespTimeRun;

    }

    /// <summary>
    /// Marshals to 42 bytes: the three gains at offsets 0–2, Lambda_0v and Lambda_5v at 12–13, the
    /// angle bytes at 21–27, and Transient filling offsets 28–41.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ParamStruct2
    {
        public byte LambdaKp;
        public byte LambdaKi;
        public byte LambdaKd;
        /// <summary>
        /// __free (9 bytes) and ___free (7 bytes) are inline placeholders, and changing either
        /// length moves every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public byte[] __free;
        public byte Lambda_0v;
        public byte Lambda_5v;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] ___free;
        //-----------------------
        public sbyte ZeroAngleCorr;
        public sbyte OctanCorr;
        /// <summary>
        /// At 0.1 ms per step, raw 35 is 3.5 ms, and raw 100 is the 10 ms top of the stated range.
        /// </summary>
        public byte DwellTime;  //0...10 ms by 0.1
        public byte IdleAngleCorrRpm;
        public byte IdleAngleCorrAccel;
        public byte AngleAccelCorrSmoothing;
        //----------------------
        public byte AngleAccelCorrRun;
        /// <summary>
        /// TTransient is a struct, so it is embedded inline as 14 bytes rather than referenced.
        /// </summary>
        public TTransient Transient;
    }
}

namespace EmsProtocol_v52
{
    /// <summary>
    /// 14 bytes: Fast at offsets 0–5, Slow at 6–11, then Deadband and MapSlope.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TTransient
    {
        public TTransientPart Fast;
        public TTransientPart Slow;
        public byte Deadband;  //%
        public byte MapSlope;   //kPa/s

    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TTransientItem
    {
        /// <summary>
        /// Stores milliseconds divided by 10, so raw 50 means 500 ms, and the byte maximum 255
        /// means 2550 ms. Level and TempCorr hold percent values directly.
        /// </summary>
        public byte Duration;    //10..2500ms/10
        public byte Level;       //50..250%
        public byte TempCorr;    //50..250%
    }
    /// <summary>
    /// 6 bytes: the Enrich item followed by the Enlean item.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TTransientPart
    {
        public TTransientItem Enrich;
        public TTransientItem Enlean;
    }
    /// <summary>
    /// Int-based, numbered tmOff = 0 to tmIdleRpm = 10, with no count member.
    /// </summary>
    public enum TTestMode
    {
        tmOff,
        tmStartAngle,					//аргумент - угол в СА
		tmForcedAngle,				//аргумент - угол опережения в СА
		tmSpark,							//искробразование
		tmAutoOscillations,		//автоколебания
		tmSparkDryer,					//искробразование с включением форсунок
		tmAnalyzer,						//поиск датчиков
		tmInjector,						//форсунка ведомого зилиндра
		tmTach,								//тахо
		tmInjPwm	,					//форсунка ведущего зилиндра
		tmIdleRpm
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TVvtSettings
    {
        /// <summary>
        /// EnableTemp is signed so it can hold values below zero; the whole struct is 2 bytes.
        /// </summary>
        public sbyte EnableTemp;
        public byte EnableDelay;

    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TVvtChannelSettings
    {
        /// <summary>
        /// 8 bytes, with AngleAdj as the only signed field.
        /// </summary>
        public byte Kp;
        public byte Ki;
        public byte Kd;
        public sbyte AngleAdj;
        public byte DetectionWindowA;
        public byte DetectionWindowB;
        public byte VeCorrLevel;
        public byte AngleCorrLevel;

    }
    /// <summary>
    /// Ids follow declaration order from GridRpm8IdleAngle = 0 to ProtectionRpmLimitPerGear = 52,
    /// 53 tables in all, so inserting a member renumbers every table after it.
    /// </summary>
    public enum eTableId:int
    {
	      GridRpm8IdleAngle,
	      GridRpm16,
        GridRpm12,
        GridRpmBoost,
        sDefaultAirTCorr,
        SensorCltConv,
        SensorIatConv,
        SensorFuelTConv,
        SensorOilTConv,
        SensorThrottle100kpa,
        SensorAirChargeHeatSoak,
        InjVe3d,
        InjLambdaMult3d,
        sInjAngle3d,
        InjLag,
        InjTransientByRpm,
        InjFlowCorr,
        InjCltCorr,
        sInjPerCylCorr,
        sInjFuelTCorr,
        sInjFuelPCorr,
        sInjFuelPLagCorr,
        sIgnAngle3d,
        sIgnIdleAngle,
        sIgnCltCorr,
        sIgnChargeTCorr,
        sIgnAccelCorrByRpm,
        sIgnPerCylCorr,
        sIgnPerGearCorr,
        DwellByVolt,
        DwellByRpm,
        KnockGain,
        BoostBaseDuty,
        BoostTargetByRpm,
        BoostTargetLimitByTps,
        sBoostBaseDutyPerGearCorr,
        BoostTargetLimitPerGear,
        DbwMaxPosLimitByRpm,
        DbwMinPosLimitByRpm,
        DbwRpmLimit,
        IdleRpm,
        sMethanolInjCorr,
        sMethanolAngleCorr,
        FlexFuelInjCorr,
        sFlexFuelAngleCorr,
        sVvt1Angle3d,
        sVvt2Angle3d,
        OutputPwmTable3d,
        AtShiftPoints3d,
        AtOilTConv,
        AtLinePressureByLoad,
        AtLinePressureByTemp,
        ProtectionRpmLimitPerGear


    }
}
