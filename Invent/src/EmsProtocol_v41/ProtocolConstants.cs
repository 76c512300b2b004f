/*
 * Holds the protocol constants used by the EmsProtocol_v41 code. These are integer limits and
 * sizes, two fractional step values, and text tables. Each text table is a comma-separated list of
 * labels, some bare and some wrapped in single quotes. The NAME_ and DESC_ strings also carry a
 * heading before a '#'. The class is internal, so these values are visible only inside this
 * assembly.
 */
namespace EmsProtocol_v41
{
    internal class ProtocolConstants
    {
        public const int PROTOCOL_VERSION = 81;

        /// <summary>
        /// TFwType and DESC_TFwType both hold six items. The single-letter code at one position
        /// lines up with the description at the same position.
        /// </summary>
        public const string TFwType = "a,b,c,d,n,i";
        public const string DESC_TFwType = "'Distributor vane','Audi trigger','Missed tooth','Extra tooth','Nissan CAS','BT module init'";

        public const int UOZ_MAIN_TABLE_ADDITIVE = -40;
        public const int BUTTON_COUNT = 8;
        public const int GEARS_COUNT = 6;
        public const int TRIG_INVALID_ANGLE = 255;
        public const int LAMBDA_CORR_MAX = 40;

        /// <summary>
        /// Empty quoted entries, such as the first one here, still take up a position. The labels
        /// after them keep their index: 'Stop' is item 1 and 'Run' is item 4.
        /// </summary>
        public const string DESC_TRunlevel = "'','Stop','Start','Idle','Run'";
        public const string DESC_TMainCalcMode = "'MAP','TPS','Airflow sensor','MAP+TPS'";
        public const string DESC_TInputFunc = "'Off','Table switch','Autostart','AC On','TCS','Display','Launch-control','Angle retard','TPS idle switch','Clutch','AntiLag on','AT on','Marker','Methanol','AT selector R','AT selector D','AT selector 3','AT selector 2','AT selector 1','AT sport mode'";
        /// <summary>
        /// The Single and Double lists both hold 21 entries. Where Single has 'Speed' and 'Tacho'
        /// in its last two places, Double has two blank labels, so indexes stay the same across
        /// both lists.
        /// </summary>
        public const string DESC_TPwmOutputModeSingle = "'Off','Idle valve','Wastegate','Table 3D','VVT1','VVT2','VVT1b','VVT2b','Absorber','Manual','P1','P2','P3','P4','P1 x P2','P3 x P4','Max(P1 P2)','Max(P3 P4)','AT Line Pressure','Speed','Tacho'";
        public const string DESC_TPwmOutputModeDouble = "'Off','Idle valve','Wastegate','Table 3D','VVT1','VVT2','VVT1b','VVT2b','Absorber','Manual','P1','P2','P3','P4','P1 x P2','P3 x P4','Max(P1 P2)','Max(P3 P4)','AT Line Pressure','     ','   '";
        public const string DESC_TGasSystemState = "'','Petrol','No gas','Waiting','Gas rail filling','Gas'";

        /// <summary>
        /// Each NAME_/DESC_ pair uses the same heading#items format and has the same item count:
        /// eight here, six for the minor set, eight and three for the notify sets, and seven for
        /// protection. Item i of one string sits at the same position as item i of its partner.
        /// </summary>
        public const string NAME_TFlagMajor = "FlagMajor#Dpkv,Df,Dbw,Map,Dno,Clt,OilP,FuelP";
        public const string DESC_TFlagMajor = "Critical faults#CKP,Phase,DBW,MAP,DNO,CLT,'OilP','FuelP'";
        public const string NAME_TFlagMinor = "FlagMinor#Lambda,Iat,FuelT,OilT,VVT,EGR";
        /// <summary>
        /// The last description is an empty label while its NAME_ counterpart is EGR, so that item
        /// has no display text.
        /// </summary>
        public const string DESC_TFlagMinor = "Other faults#'Lambda','IAT','Fuel T','Oil T','VVT',''";

        public const string NAME_TFlagNotify = "FlagNotify#TableSwitch,MinInjTimeLimit,Marker,AfterstartEnrich,Phase,WritePending,Methanol,IdleCutoff";
        public const string DESC_TFlagNotify = "Flags#'Table Switch','Min Inj Time Limit','Marker','Afterstart Enrich','Phase','Write Pending','Methanol','Idle Cutoff'";
        /// <summary>
        /// Uses the same heading 'FlagNotify' as NAME_TFlagNotify. The two can only be told apart
        /// by which constant is referenced, not by the heading text.
        /// </summary>
        public const string NAME_TFlagNotify2 = "FlagNotify#Launch,FlatShift,AntiLag";
        public const string DESC_TFlagNotify2 = "Flags#'Launch','Flat Shift','AntiLag'";

        public const string NAME_TFlagProtection = "Protection#Rpm,Map,Afr,InjDuty,Clt,Egt,OilT";
        public const string DESC_TFlagProtection = "Protection#'RPM','MAP','AFR','Inj Duty','CLT','EGT','Oil T'";

        /// <summary>
        /// Has no NAME_ partner. Its eight single-letter items follow the heading directly.
        /// </summary>
        public const string DESC_TATSelector = "AT Selector#N,R,D,3,2,1,S,M";

        public const string NAME_TATState = "AT State#PartLock,FullLock,Shifting,Retard";
        public const string DESC_TATState = "AT State#'Partial Lockup','Lockup','Shifting','Retard'";

        public const string DESC_EcuCommonValues = "'Off','RPM','TPS %','Speed km/h','Pressure kPa','CLT','IAT','EGT','Oil T','Airflow','AN1 mV','AN2 mV','AN3 mV','AN4 mV','AN5 mV','AN6 mV','AN7 mV','AN8 mV','AN9 mV','AN10 mV','Voltage mV','Fuel level','Fuel P','Fuel T','Back pressure'";

        /// <summary>
        /// Holds twelve items, the same as OUTPUTS_COUNT below. The NAME_ and DESC_ strings for the
        /// outputs are identical.
        /// </summary>
        public const string NAME_TOutputState = "Outputs#A,B,C,D,L1,L2,H1,H2,X1,X2,X3,X4";
        public const string DESC_TOutputState = "Outputs#A,B,C,D,L1,L2,H1,H2,X1,X2,X3,X4";

        public const int TOutputModeStartCount = 128;
        public const string DESC_TOutputMode = "'Fuel pump','Methanol kPa','Knock','AC','Fan','Main relay','Starter lock','Autostart','Check Engine','Gas valve','Gas/petrol lamp','Injector rail 1','Injector rail 2(gas)','TCS','Button','Shift light','AT S1','AT S2','AT S3','AT S4','AT Converter Lock'";
        public const string DESC_TOutputLogic = "'Off','AND','OR','XOR','Idle correction'";

        // Display device values
        public const int TDispValueIdIdx = 64;
        public const int TDispValueIdExtIdx = 128;
        /// <summary>
        /// DESC_TDispValueId holds eight entries and DESC_TDispValueIdEx holds four.
        /// </summary>
        public const string DESC_TDispValueId = "'Trip fuel cons L','Current fuel cons L/100km','Trip km','Fuel cons L','AFR','Lambda corr','Voltage V','Boost bar'";
        public const string DESC_TDispValueIdEx = "'Bargraph: fuel cons up to 25L','Bargraph: fuel cons up to 40L','Bargraph: boost up to 2 bar','Bargraph: boost up to 3 bar'";

        public const string DESC_TTriggerFunctionList = "'Off','VVT1 angle','VVT2 angle','VVT1b angle','VVT2b angle','Speed sensor 1a','Speed sensor 1b','Speed sensor 2a','Speed sensor 2b'";
        public const string DESC_TTriggerFunctionListFlexFuel = "'Flex Fuel Sensor'";
        /// <summary>
        /// Index 16 is an empty label, so 'Fuel Pressure 1' and 'Fuel Pressure 2' sit at indexes 17
        /// and 18. Several items here have a space after the comma, so they begin with whitespace.
        /// </summary>
        public const string DESC_TAnalogFunctionList = "'Off','AC pressure','2nd pedal position sensor','Back pressure', 'Fuel T','Table switch','Autostart','External MAP', 'Oil T','CLT','IAT','Airflow', 'Oil pressure','Boost limiter','AT Temperature','Fuel level','', 'Fuel Pressure 1', 'Fuel Pressure 2'";

        public const int MAX_OUTPUT_SETTINGS_COUNT = 6;
        public const string DESC_TRailSwitchMode = "'Off','Gas/petrol auto switch','By outputs rail1/rail2','With tables'";
        public const int PROG_PWM_OPTIONS_COUNT = 4;
        public const int OUTPUT_NAME_LEN = 8;
        public const int OUTPUTS_COUNT = 12;
        public const int TABLES_BLOCK_SIZE = 64;
        public const int PARAM_STRUCT_MAX_SIZE = 96;
        /// <summary>
        /// INFO_INJ_TIME_STEP and INFO_ANGLE_STEP are the only floating-point constants in this
        /// class.
        /// </summary>
        public const double INFO_INJ_TIME_STEP = 0.004;
        public const double INFO_ANGLE_STEP = 0.25;
        public const int CORR_TYPE_ANGLE = 0;
        public const int CORR_TYPE_INJ = 1;
        public const int ADAPT_MAP_ROW_COL_SIZE = 8;
        /// <summary>
        /// Equals ADAPT_MAP_ROW_COL_SIZE squared: 8 × 8 = 64.
        /// </summary>
        public const int ADAPT_MAP_SIZE = 64;
        public const int LOCK_PASSWD_LEN = 16;
        public const int ECU_NAME_LEN = 16;
        public const int SLOW_PACKET_SIZE = 10;
        public const int SLOW_PACKETS_COUNT = 4;
        public const int VERY_SLOW_PACKETS_COUNT = 5;
    }
}
