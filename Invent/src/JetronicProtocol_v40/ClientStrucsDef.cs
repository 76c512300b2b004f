/*
 * Declares the fixed binary layouts of ECU link packets in two namespaces, JetronicProtocol_v40
 * and EmsProtocol_v52, together with the enums whose values travel inside them. Every TReq, TRes
 * and TCommonPacket struct begins with a Length byte and a Type byte, followed by an id byte
 * and/or a fixed inline byte array. All structs use Pack = 1, so marshalling maps each field to
 * the byte offset that is the sum of the field sizes before it, with no padding. The
 * EmsProtocol_v52 version response embeds TInventChipId from JetronicProtocol_v40 through the
 * using directive, so the two namespaces cannot be separated without moving that type.
 */
using System;
using System.Runtime.InteropServices;
using JetronicProtocol_v40;

namespace JetronicProtocol_v40
{
    /// <summary>
    /// Each response code is its request code plus one: REQ_READ_TABLE 0x30 is answered by
    /// RES_READ_TABLE 0x31. REQ_BOOT 0xFE has no paired response, and 0xFF is RES_ERROR.
    /// </summary>
    public enum TPacketType
    {
        REQ_INFO = 0x00,
        RES_INFO = 0x01,
        REQ_READ_PARAM = 0x10,
        RES_READ_PARAM = 0x11,
        REQ_WRITE_PARAM = 0x20,
        RES_WRITE_PARAM = 0x21,
        REQ_READ_TABLE = 0x30,
        RES_READ_TABLE = 0x31,
        REQ_WRITE_TABLE = 0x40,
        RES_WRITE_TABLE = 0x41,
        REQ_READ_INFO = 0x90,
        RES_READ_INFO = 0x91,
        REQ_WRITE_INFO = 0x92,
        RES_WRITE_INFO = 0x93,  //y, addr = req
        REQ_READ_ADAPTATION = 0x52,
        RES_READ_ADAPTATION = 0x53,
        REQ_WRITE_ADAPTATION = 0x54,
        RES_WRITE_ADAPTATION = 0x55,  //y, addr = req



        /// <summary>
        /// REQ_READ_DESC to RES_WRITE_DESC reuse 0x90–0x93, the same values as REQ_READ_INFO to
        /// RES_WRITE_INFO. A received 0x90 therefore matches both names, Enum.ToString returns only
        /// one of them, and a switch cannot hold case labels for both.
        /// </summary>
        REQ_READ_DESC = 0x90,
        RES_READ_DESC = 0x91,
        REQ_WRITE_DESC = 0x92,
        RES_WRITE_DESC = 0x93,  //y, addr = req
        REQ_WRITE_PIN = 0x94,
        RES_WRITE_PIN = 0x95,  //y, addr = req
        REQ_TEST_MODE = 0xA0,
        RES_TEST_MODE = 0xA1,
        REQ_VERSION = 0xF0,
        RES_VERSION = 0xF1,
        /// <summary>
        /// Register codes 0xF4–0xF7 go with the 64-byte register bodies in TReqWriteReg and
        /// TResReadReg.
        /// </summary>
        REQ_READ_REG = 0xF4,
        RES_READ_REG = 0xF5,
        REQ_WRITE_REG = 0xF6,
        RES_WRITE_REG = 0xF7,  //y, addr = req
        REQ_BOOT = 0xFE,
        RES_ERROR = 0xFF
    }
    /// <summary>
    /// Запрос информации
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqInfo
    {
        /// <summary>
        /// Marshals to 2 bytes, Length then Type. Length is a byte, so it can never exceed 255.
        /// </summary>
        public byte Length;
        public byte Type;  //REQ_INFO
    }
    /// <summary>
    /// Запрос на перевод ЭБУ в режим обновления программы.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqBootloader
    {
        public byte Length;
        public byte Type;  //REQ_BOOT
        /// <summary>
        /// Pack = 1 puts Timestamp at offset 2 with no alignment gap, so the request is 6 bytes.
        /// The uint is copied in the host's byte order.
        /// </summary>
        public uint Timestamp;

    }

    /// <summary>
    /// A 3-byte request. ParamId is one byte, so only parameter ids 0 to 255 can be expressed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqReadParam
    {
        public byte Length;
        public byte Type;
        public byte ParamId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqWriteParam
    {
        public byte Length;
        public byte Type;
        public byte ParamId;
        /// <summary>
        /// Data is always marshalled inline as PARAM_STRUCT_MAX_SIZE bytes right after ParamId. The
        /// struct is therefore 3 bytes plus that constant, whatever the parameter's real length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ProtocolConstants.PARAM_STRUCT_MAX_SIZE)]
        public byte[] Data;
    }



    /// <summary>
    /// A 3-byte request naming one table block by a byte-sized BlockId.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqReadTable
    {
        public byte Length;
        public byte Type;
        public byte BlockId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqWriteTable
    {
        public byte Length;
        public byte Type;
        public byte BlockId;
        /// <summary>
        /// Data holds one whole block of TABLES_BLOCK_SIZE bytes, the same size TResReadTable
        /// returns. A block read from the ECU therefore fits this field unchanged.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ProtocolConstants.TABLES_BLOCK_SIZE)]
        public byte[] Data;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqReadReg
    {
        public byte Length;
        public byte Type;
    }
    /// <summary>
    /// At 66 bytes, this has the same 64-byte body as TResReadReg; only the Type value differs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqWriteReg
    {
        public byte Length;
        public byte Type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Data;
    }
    /// <summary>
    /// Names one adaptation table by TableNum. The answer, TResReadAdaptation, carries
    /// ADAPT_MAP_SIZE data bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqReadAdaptation
    {
        public byte Length;
        public byte Type;
        public byte TableNum;

    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqWriteAdaptation
    {
        public byte Length;
        public byte Type;
        public byte TableNum;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqReadDesc
    {
        public byte Length;
        public byte Type;
    }
    /// <summary>
    /// Name is a fixed 64-byte field, so the request is 66 bytes, and a shorter name still fills
    /// all 64 bytes on the wire.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqWriteDesc
    {
        public byte Length;
        public byte Type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Name;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqWritePin
    {
        public byte Length;
        public byte Type;
        /// <summary>
        /// The PIN is exactly 4 inline bytes, making the request 6 bytes long.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Pin;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqTestMode
    {
        public byte Length;
        public byte Type;
        /// <summary>
        /// TestMode and TestArgument are one byte each, so the request is 4 bytes.
        /// </summary>
        public byte TestMode;
        public byte TestArgument;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TReqReadVersion
    {
        public byte Length;
        public byte Type;
    }

    /// <summary>
    /// Has the same 4-byte shape as TReqTestMode. Read over any packet buffer here, it gives Length
    /// and Type, and Arg1 lands on the ParamId, BlockId or TableNum byte where the struct has one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TCommonPacket
    {
        public byte Length;
        public byte Type;
        public byte Arg1;
        public byte Arg2;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TResReadAdaptation
    {
        public byte Length;
        public byte Type;
        public byte TableNum;
        /// <summary>
        /// Data is ADAPT_MAP_SIZE bytes inline after TableNum, so the response is 3 bytes plus that
        /// constant.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ProtocolConstants.ADAPT_MAP_SIZE)]
        public byte[] Data;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TResReadDesc
    {
        public byte Length;
        public byte Type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Name;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TResReadParam
    {
        public byte Length;
        public byte Type;
        public byte ParamId;
        /// <summary>
        /// Same layout as TReqWriteParam byte for byte, so a read parameter can be written back by
        /// setting Type to the write code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ProtocolConstants.PARAM_STRUCT_MAX_SIZE)]
        public byte[] Data;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TResReadReg
    {
        public byte Length;
        public byte Type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Data;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TResReadTable
    {
        public byte Length;
        public byte Type;
        public byte BlockId;
        /// <summary>
        /// Same layout as TReqWriteTable, so a block read here can be sent back after setting Type
        /// to the write code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ProtocolConstants.TABLES_BLOCK_SIZE)]
        public byte[] Data;
    }

/// <summary>
/// Values run 0 to 5 in declaration order, not powers of two, and there is no [Flags]. Combining
/// with | does not build a set: Accel | LambdaHeating is 2 | 3 = 3, which is LambdaHeating alone.
/// </summary>
public enum TInfoFlag:byte
{
    Table,
    LimitRPM,
    Accel,
    LambdaHeating,
    AfterStartEnrich,
    PhaseLock
};
    public enum TInfoFlag2:byte
    {
                __free
            
    };


        /// <summary>
        /// prmParamCount equals 2, the number of members before it, so it can bound loops or size
        /// arrays over parameter ids.
        /// </summary>
        public enum TParamId
        {
            prmParam1,
            prmParam2,
            prmParamCount
        }

        /// <summary>
        /// The member comments each describe a 1/0 state, but the members are numbered 0 to 4, so a
        /// TFlagCutOff value names one item, not which items are set.
        /// </summary>
        public enum TFlagCutOff : byte
        {
            Rpm,                 //1->отсечка по оборотам   0->нет
            Lpg,                 //1->переход на газ выполнен    0->нет
            Lambda,              //1->замкнутый режим лямбда-зонда
            Idle,                //1->режим холостого хода 0->нет
            StopEngine           //1->обороты равны нулю - стопорение двигателя
        };



        /// <summary>
        /// Numbered 0 to 4 like TFlagCutOff, so each value names a single switch input rather than
        /// a combination.
        /// </summary>
        public enum TIOState : byte
        {
            ExtSw,		//внешний выключатель
            IdleSw,		//выключатель холостого хода в положении пуск
            FullSw,		//выключатель полной нагрузки в положении работа
            AnSw,			//антидетонационная присадка
            AcSw,			//кондиционер
        };




        /// <summary>
        /// Packs to 16 bytes: Timestamp sits at offset 3, unaligned, and Checksum is the last byte,
        /// at offset 15.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TInventChipId
        {
            public byte ProductId;     //Product identitificator
            public byte BootVersion;     //Boot version  ( 2020.09.29 = 0x0A )
            public byte HardwareVersion;     //0x4F  ( 2020.10.29 = 0x01 )
            public uint Timestamp;      //timestamp of build
            public byte IgnOutputs;    //ignition count outputs
            public byte IgnDrivers;    //ignition count drivers
            public byte InjOutputs;    //injection count outputs
            public byte InjDrivers;    //injection count drivers
            public byte Options1;       //_O_UARTSB - использовать режим одного провода SingleBus для последовательного порта SIO
            /// <summary>
            /// Features is one TFeatures byte. TFeatures numbers Ignition, Injection and GasInj 0,
            /// 1 and 2, so a byte value of 3 matches no member.
            /// </summary>
            public TFeatures Features;       //функции ЭБУ
            public byte MapSensor;      //максимальное давление датчика МАП
            public byte Options2;
            public byte Checksum;

        };


        /// <summary>
        /// Функции чипа
        /// </summary>
        public enum TFeatures:byte
        {
            Ignition,       //зажигание включено
            Injection,      //инжекция включена
            GasInj          //газовая инжекция
        }
        /// <summary>
        /// Int-based, numbered eciOff = 0 to eciTps = 4.
        /// </summary>
        public enum TIdleExtCorrInput
        {
            eciOff,
            eciExt,
            eciAc,
            eciAn,
            eciTps
        }

        /// <summary>
        /// injpCount is 8 and counts injpManual among the presets, so preset ids run 0 to 7.
        /// </summary>
        public enum TInjPreset
        {
            injpManual,
            injpSiemens20734,
            injpBosch107,
            injpBosch036,
            injpBosch017,
            injpZMZ6354,
            injpBosch502,
            injpBosch038,
            injpCount
        }

        public enum TAdaptCell:byte
        {
            Count,
            Corr
        };


        /// <summary>
        /// bpManual is 0 and the six presets run 1 to 6; there is no count member.
        /// </summary>
        public enum TBasePreset
        {
            bpManual,

            bpAudi5cylKE,  //2.3  2144 cc
            bpAudi5cylK, //2.2 2226 cc
            bpAudi5cylTurboMC,

            bpAudi4cylKE,  // 1.8 1781 cc
            bpMercedes4cyl, // 1.8 1781 cc
            bpMercedes6cyl  //3.0 2996 cc

        }
        /// <summary>
        /// Ошибки ЭБУ
        /// </summary>
        public enum TErrors:byte
        {
            /// <summary>
            /// TErrors is byte-based with values 0 to 6 in declaration order, each naming one
            /// error, not a bit.
            /// </summary>
            MapFail,                 //Ошибка МАП
            WDTReset,                //Сброс WDT
            OscilFail,               //Малые колебания
            IatFail,                 //Датчик температуры воздуха
            CltFail,                 //Датчик температуры двигателя
            GasTFail,                //Датчик температуры газа
            LambdaFail               //Лямбда-зонд
        };

        /// <summary>
        /// Eight members numbered 0 to 7, not powers of two, so OR-ing them does not make a mask:
        /// LambdaAdaptation | AfrControl is 5 | 1 = 5, the same as LambdaAdaptation.
        /// </summary>
        public enum OptionStruct : byte
        {
            LpgModeByExt, //1 - работа на газу по переключателю, 0 - работа на газу по пороговому давлению
            AfrControl, //1 - управление ШИМ штатной форсунки.
            TurboEngine, //1 - наддувный двигатель
            DhInversion, //1 - инверсия датчика холла
            LpgModeInjOff, //1 - режим мин газ - 100% бензин
            LambdaAdaptation, //1 - режим лямбда адаптации
            FixedFuelPressure, //1 - стабилизатор включен
            FuelPressure4bar, //1 - стабилизатор 4 бар, 0 - 3 бар
        };

        /// <summary>
        /// Also eight members, 0 to 7. As with OptionStruct, a field of this type holds any raw
        /// byte, and most values match no single member.
        /// </summary>
        public enum OptionStruct2 : byte
        {
            TpsEnabled,         //1 - датчик ДПДЗ включен в работу ВМР, 0 - ВМР использует только МАП
            ThrottleSwitchInversion,  //1 - инверсия концевого выключателя дросельной заслонки
            IgnitionSignalInversion,  //1 - инверсия катушки зажигания, по умолчанию, нормальный сигнал
            IgnitionControl,    //1 - управление внешним коммутатором зажигания
            CltPullup,          //1 - замыкание датчика ДТОЖ на массу
            IatPullup,          //1 - замыкание датчика ДТВ на массу
            MercedesFilter,     //1 - фильтр для датчика открытия ДЗ для 202 Мерседеса
            IatHeatingCompensation //1 - коррекция для подогреваемой пластины датчика ДВ
        };

        /// <summary>
        /// Three members, 0 to 2.
        /// </summary>
        public enum OptionStruct3 : byte
        {
            NarrowbandSensor,   //1 - установлен узкополосной датчик лямбда
            ParallelInjection,  //1 - штатные форсунки работают параллельно
            HallSignalInversion, //1 - инверсия сигнала датчика Холла

        };
}

        namespace EmsProtocol_v52
        {
            /// <summary>
            /// Wraps a forwarded packet in a fixed 80-byte inline field, 82 bytes in all. Unlike
            /// JetronicProtocol_v40, the structs in this namespace size their arrays with literals:
            /// 96 bytes for param, info and DBW data, and 64 bytes for table blocks.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqFwdPacket
            {
                public byte Length;
                public byte Type;   // REQ_FWD_PACKET
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
                public byte[] FwdPacket;
            }
            /// <summary>
            /// A 3-byte request: Length, Type and the CmdId byte.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqReadDbw
            {
                public byte Length;  //4
                public byte Type;   //REQ_READ_DBW
                public byte CmdId;
            }

            /// <summary>
            /// 3 header bytes plus a 10-byte Data field give 13 bytes when marshalled.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqReadInfo
            {
                public byte Length;  //14+10
                public byte Type;   //REQ_READ_INFO
                public byte InfoId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
                public byte[] Data;
            }

            /// <summary>
            /// A 2-byte request with no argument; the answer is TResReadLock.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqReadLock
            {
                public byte Length;  //11...
                public byte Type;   //REQ_READ_LOCK
            }
            /// <summary>
            /// This repeats the name of a JetronicProtocol_v40 struct, as do TReqReadTable,
            /// TReqReadVersion, TReqTestMode, TReqWriteParam, TReqWriteTable, TResReadParam and
            /// TResReadTable. Code that imports both namespaces with using must qualify these
            /// names. Inside this namespace, the local definitions win.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqReadParam
            {
                public byte Length;  //18+14?
                public byte Type;   //REQ_READ_PARAM
                public byte ParamId;

            }

            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqReadTable
            {
                public byte Length;  //12+4
                public byte Type;   //REQ_READ_TABLE
                public byte BlockId;
            }
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqReadVersion
            {
                public byte Length;
                public byte Type;
            }

            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqTestMode
            {
                public byte Length;
                public byte Type;
                public byte TestMode;
                public byte TestArgument;
            }

            /// <summary>
            /// 3 header bytes plus 96 data bytes make 99. This is the same layout as TResReadDbw
            /// and TResWriteDbw.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqWriteDbw
            {
                public byte Length;  //14+96
                public byte Type;   //REQ_WRITE_DBW
                public byte CmdId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
                public byte[] Data;
            }


            /// <summary>
            /// 99 bytes, laid out like TResReadInfo, so info read from the ECU fits this request
            /// unchanged.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqWriteInfo
            {
                public byte Length;  //14+96
                public byte Type;   //REQ_WRITE_INFO
                public byte InfoId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
                public byte[] Data;
            }

            /// <summary>
            /// Two 16-byte arrays back to back: Password1 at offset 2 and Password2 at offset 18,
            /// 34 bytes in total.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqWriteLock
            {
                public byte Length;  //33
                public byte Type;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
                public byte[] Password1;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
                public byte[] Password2;
            }
            /// <summary>
            /// 99 bytes, identical in layout to TResReadParam below.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqWriteParam
            {
                public byte Length;  //18+96
                public byte Type;   //REQ_WRITE_PARAM
                public byte ParamId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
                public byte[] Data;

            }


            /// <summary>
            /// 67 bytes: a 64-byte block after the BlockId byte, matching TResReadTable.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TReqWriteTable
            {
                public byte Length;  //12+64
                public byte Type;   //REQ_WRITE_TABLE
                public byte BlockId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
                public byte[] Data;
            }



            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResReadDbw
            {
                public byte Length;  //16
                public byte Type;   //RES_READ_DBW,
                /// <summary>
                /// CmdId is echoed from the request, and Data carries the 96-byte result.
                /// </summary>
                public byte CmdId;  //что делает - закрытие, открытие
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
                public byte[] Data; //результат
            }

            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResReadInfo
            {
                public byte Length;  //14+96
                public byte Type;   //RES_READ_INFO
                public byte InfoId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
                public byte[] Data;
            }



            /// <summary>
            /// 3 bytes: the header plus one LockStatus byte.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResReadLock
            {
                public byte Length;  //12
                public byte Type;   //RES_READ_LOCK
                public byte LockStatus;
            }
            //-----------------------


            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResReadParam    //нет жесткой привязки к тому, что это хранится в ЕЕРРОМ
            {
                /// <summary>
                /// Marshals to 99 bytes, matching TReqWriteParam, so changing Type turns a read
                /// answer into a write request.
                /// </summary>
                public byte Length;  //18+96
                public byte Type;   //RES_READ_PARAM
                public byte ParamId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
                public byte[] Data; //данные
            }


            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResReadTable
            {
                /// <summary>
                /// 67 bytes, the same as TReqWriteTable.
                /// </summary>
                public byte Length;  //12
                public byte Type;   //RES_READ_TABLE
                public byte BlockId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
                public byte[] Data;
            }

            /// <summary>
            /// Marshals to 30 bytes: 2 header bytes, the 12-byte Version, then the 16-byte ChipId
            /// at offset 14, which puts the chip Timestamp at offset 17.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResReadVersion
            {
                public byte Length;  //51
                public byte Type;  //RES_READ_VERSION
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
                public byte[] Version; //= 512
                /// <summary>
                /// TInventChipId comes from JetronicProtocol_v40 via the using directive at the top
                /// of the file.
                /// </summary>
                public TInventChipId ChipId;
            }
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResWriteDbw
            {
                public byte Length;  //16
                public byte Type;  //RES_WRITE_DBW
                public byte CmdId;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
                public byte[] Data;
            }


            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResWriteInfo
            {
                /// <summary>
                /// The write acknowledgements here are each 3 bytes and return only the id byte
                /// from the request, with no data.
                /// </summary>
                public byte Length;  //14
                public byte Type;
                public byte InfoId;
            }

            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResWriteLock
            {
                public byte Length;  //14?
                public byte Type;
                public byte DescId;

            }

            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResWriteParam
            {
                public byte Length;  //18
                public byte Type;  //RES_WRITE_PARAM
                public byte ParamId;
            }


            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct TResWriteTable
            {
                public byte Length;  //12
                public byte Type;  //RES_WRITE_TABLE
                public byte BlockId;
            }

            /// <summary>
            /// Runlevels numbered RL_INIT = 0 to RL_MAIN = 4.
            /// </summary>
            public enum TRunlevel
            {
                RL_INIT,
                RL_STOP,
                RL_PUSK,
                RL_IDLE,
                RL_MAIN
            }

            /// <summary>
            /// tfCount is 10, the number of trigger functions including tfOff.
            /// </summary>
            public enum TTriggerFunctionList
            {
                tfOff,
                tfVvt1,
                tfVvt2,
                tfVvt1b,
                tfVvt2b,
                tfSpeed11,
                tfSpeed12,
                tfSpeed21,
                tfSpeed22,
                tfFlexFuel,
                tfCount

            }


            /// <summary>
            /// tiCount is 7 and counts tiReserved2, so input ids run 0 to 6.
            /// </summary>
            public enum TTriggerInputNames
            {
                tiDno,
                tiDh1,
                tiDh2,
                tiDh3,
                tiDh4,
                tiDh5,
                tiReserved2,
                tiCount

            }
        }
