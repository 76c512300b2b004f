/*
 * Builds the editable parameter list for the v40 Jetronic calibration by registering one ParamItem
 * per setting through the base Add method. Every item binds to a named field of
 * JetronicProtocol_v40.ParamStruct, looked up with Field<T> and nameof, so renaming a struct field
 * breaks the build instead of leaving a stale string. Items take three forms: a numeric field with
 * a Param.Type and limits, a field paired with a quoted list of preset names, or one bit of the
 * Option or Option2 flag fields picked with Bit. The local grp string is reassigned between runs
 * of Add calls to sort items into groups.
 */
using System;

namespace Invent.Calibrations
{
    public class ParamListJetronic_v40 : ParamListBase
    {
        public ParamListJetronic_v40(ICalibrationStorage cal)
        {
            // Every item below takes this same first storage slot; no other entry of ParamStorage
            // is used.
            var storage = cal.ParamStorage[0];
            // Each Add reads grp at the moment of its call, so an item joins the group assigned
            // most recently above it, and moving a line across a grp assignment moves it to
            // another group.
            string grp;

            grp = "Main";
            // No Param.Type is passed here; instead the names are joined into one string of
            // single-quoted entries separated by commas, like 'A','B', from a leading quote char,
            // "','" separators and a trailing quote char, so a name holding an apostrophe would
            // break the quoting.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.BasePreset)),
                '\'' + @"Custom engine settings"
                + @"','Audi 5cyl KE-Jet (AAR,NF,NG,RT,PS)"
                + @"','Audi 5cyl K-Jet (KZ,KP)"
                + @"','Audi 5cyl Turbo (MC)"
                + @"','Audi 4cyl KE-Jet (8V/16V)"
                + @"','Mercedes 4cyl M102"
                + @"','Mercedes 6cyl M103" + '\'') );
            // RpmLimit needs 16 bits because 8000 exceeds a byte; stepping by 100 from 4000 to
            // 8000 gives 41 possible limits.
            Add(new ParamItem(grp, storage, Param.Type.uint16, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.RpmLimit)))
            { Label = "RPM Limit", Desc = "Set RPM limiter", Min = 4000, Max = 8000, Default = 6000, Increment = 100 });
            // Stored in one unsigned byte, scaled by Mult 0.1 and shown with one decimal, so the
            // value moves in tenths.
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.EngineDisplacement)))
            { Label = "Engine Displacement", Desc = "Set engine displacement in liters", Min = 1, Max = 8, Default = 2, Precision = 1, Mult = 0.1, Increment = 0.1});

            grp = "Injectors";
            // Same quoted-list form as BasePreset, with a custom entry first and seven injector
            // names after it.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.InjSelect)),
                '\'' + @"Custom injector settings"
                + @"','Siemens 20734"
                + @"','Bosch 107"
                + @"','Bosch 036"
                + @"','Bosch 017"
                + @"','Siemens ZMZ6354"
                + @"','Bosch 502"
                + @"','Bosch 038" + '\'') );

            // Option is a shared flag field: this item and each later one passing Option edit a
            // different bit chosen by Bit, with OffLabel and OnLabel naming the cleared and set
            // states.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option)), Bit(JetronicProtocol_v40.OptionStruct.FuelPressure4bar))
            { Label = "Fuel Pressure", OffLabel = "3 bar", OnLabel = "4 bar", Desc = "Select fuel pressure" });
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option)), Bit(JetronicProtocol_v40.OptionStruct.FixedFuelPressure))
            { Label = "FPR type", OffLabel = "Vacuum", OnLabel = "Fixed", Desc = "Fuel pressure regulator type" });

            grp = "Mixture";
            // These lambda bits also live in Option beside the fuel pressure bits, though they
            // show under the Mixture group.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option)), Bit(JetronicProtocol_v40.OptionStruct.AfrControl)) { Label = "Lambda control", Desc = "Enable lambda control" });          
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option)), Bit(JetronicProtocol_v40.OptionStruct.LambdaAdaptation)) { Label = "Lambda adaptation", Desc = "Enable automatic mixture adaptation" });                     
            // Both corrections are signed bytes, and their -100 to 100 range sits inside the int8
            // span of -128 to 127.
            Add(new ParamItem(grp, storage, Param.Type.int8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.InjAdd))) { Label = "Fuel correction at idle", Desc="Adjust fuel amount at idle", Min = -100, Max = 100 });
            Add(new ParamItem(grp, storage, Param.Type.int8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.InjMultCorr))) { Label = "Fuel correction at load", Desc="Adjust fuel amount at load", Min = -100, Max = 100 });

            grp = "EXT input function";
            // Both EXT items flip further Option bits and set only a Label, leaving Desc, OffLabel
            // and OnLabel at ParamItem's defaults.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option)), Bit(JetronicProtocol_v40.OptionStruct.LpgModeByExt)) { Label = "Activate LPG mode" });
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option)), Bit(JetronicProtocol_v40.OptionStruct.LpgModeInjOff)) { Label = "Turn off injection" });

            grp = "Ignition control";
            // Ignition flags use the second flag field Option2, with bits taken from OptionStruct2
            // rather than OptionStruct.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option2)), Bit(JetronicProtocol_v40.OptionStruct2.IgnitionControl)) { Label = "Enable" });
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option2)), Bit(JetronicProtocol_v40.OptionStruct2.IgnitionSignalInversion)) { Label = "Active level", OffLabel = "5v", OnLabel = "0v" });

            grp = "Engine start";
            // Hot-start fuel is signed so it can be trimmed both ways within -50 to 50, while the
            // two enrichment items are unsigned and allow the whole byte range.
            Add(new ParamItem(grp, storage, Param.Type.int8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.CrankInjCorr))) { Label = "Fuel correction on hot", Min = -50, Max = 50 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.CrankColdEnrich))) { Label = "Cold enrichment", Min = 0, Max = 255 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.AfterStartEnrich))) { Label = "After start enrichment", Min = 0, Max = 255 });
            // Using Mult.UInt8ToPercent for both Mult and Increment makes one step equal one unit
            // of the stored byte after scaling to a percentage shown with one decimal.
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdleStartPos))) { Label = "Idle position", Min = 0, Max = 100, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdleStartPosColdAdd))) { Label = "Idle position add at cold", Min = 0, Max = 50, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });

            grp = "Idle";
            // As the label says, 0 means automatic control rather than a fixed position, so the
            // Min value doubles as a mode switch.
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdleManualPos))) { Label = "Manual position (0-auto)", Min = 0, Max = 100, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdleAfterStartPosAdd0))) { Label = "Add after start at cold", Min = 0, Max = 100, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdleAfterStartPosAdd60))) { Label = "Add after start at hot", Min = 0, Max = 100, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdleMinPos0))) { Label = "Min pos at cold", Min = 0, Max = 100, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdleMinPos60))) { Label = "Min pos at hot", Min = 0, Max = 100, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });
            // Unlike the neighbouring position items, this RPM value has no Mult, so it is edited
            // unscaled from 50 to 250 in steps of 10, which still fits a uint8.
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdlePickupAddRpm))) { Label = "Pickup add RPM", Min = 50, Max = 250, Increment = 10 });
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IdlePickupAddPos))) { Label = "Pickup add pos", Min = 0, Max = 10, Mult = Mult.UInt8ToPercent, Increment = Mult.UInt8ToPercent, Precision = 1 });
            // A plain 0.1 scale is used here instead of the percent multiplier, so the delay moves
            // in tenths shown with one decimal.
            Add(new ParamItem(grp, storage, Param.Type.uint8, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.PhhDelay))) { Label = "Cutoff delay", Min = 0, Max = 10, Mult = 0.1, Increment = 0.1, Precision = 1 });

            grp = "CLT";
            // Six presets with Manual first; the Label sets a caption on a quoted-list item, which
            // BasePreset and InjSelect leave unset.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.CltSelect)), '\'' + @"Manual"
                + @"','Liscar"
                + @"','InventV1"
                + @"','Jetronic"
                + @"','Motronic"
                + @"','MC1 Turbo" + '\'') { Label = "Preset" });
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option2)), Bit(JetronicProtocol_v40.OptionStruct2.CltPullup)) { Label = "Pullup" });

            grp = "IAT";
            // Five IAT presets, built in the same quoted form as the CLT list.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.IatSelect)), '\'' + @"Manual"
                + @"','Liscar VAZ"
                + @"','Invent VAZ"
                + @"','Invent"
                + @"','MC1 Turbo" + '\'') { Label = "Preset" });
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option2)), Bit(JetronicProtocol_v40.OptionStruct2.IatPullup)) { Label = "Pullup" });
            // Option2 holds both pullup bits and this compensation bit, so the CLT and IAT flags
            // edit the same field as the ignition items.
            Add(new ParamItem(grp, storage, Field<JetronicProtocol_v40.ParamStruct>(nameof(JetronicProtocol_v40.ParamStruct.Option2)), Bit(JetronicProtocol_v40.OptionStruct2.IatHeatingCompensation)) { Label = "Heating compensation" });
        }
    }
}
