/*
 * Maps each EInfoValueId to an InfoVal whose GetValue reads InfoContainer at the moment it is
 * called. Because of that, values always follow the latest keys received and nothing is cached.
 * Most values read one key directly; a few are computed from several keys. C#'s lifted arithmetic
 * makes a computed value null as soon as one key it needs is missing. Clear empties only the
 * container, so every registered value reads null again until the ECU sends its keys.
 */
using Invent.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Invent.Info
{
    /// <summary>
    /// One InfoVal for each EInfoValueId, read from the values the ECU sends into InfoContainer.
    /// A value whose key(s) have not arrived reads null, so IsAvailable tells what this ECU sends.
    /// </summary>
    public class InfoValues
    {
        /// <summary>
        /// Filled once by the constructor and not changed afterwards.
        /// </summary>
        readonly Dictionary<EInfoValueId, InfoVal> values = new Dictionary<EInfoValueId, InfoVal>();

        public InfoContainer InfoContainer { get; } = new InfoContainer();

        public InfoValues()
        {
            // Arguments are the id, description, short name, unit, valid range and decimals shown,
            // then the InfoContainer key or a calculation.
            Add(EInfoValueId.Rpm, "Engine speed", "RPM", "rpm", 0, 10000, 0, "Rpm");
            Add(EInfoValueId.Map, "Manifold pressure", "MAP", "kPa", 0, 510, 0, "MapKpa");
            Add(EInfoValueId.Battery, "Battery voltage", "BAT", "V", 0, 25, 1, "Voltage");
            Add(EInfoValueId.Clt, "Coolant temperature", "CLT", "°C", -40, 150, 0, "Clt");
            Add(EInfoValueId.Iat, "Intake air temperature", "IAT", "°C", -40, 150, 0, "Iat");
            Add(EInfoValueId.LambdaCorrFast, "Lambda correction fast", "LCF", "%", -100, 100, 0, "LambdaCorrFast");
            Add(EInfoValueId.LambdaCorrSlow, "Lambda correction slow", "LCS", "%", -100, 100, 0, "LambdaCorrSlow");
            Add(EInfoValueId.LambdaVoltage, "Lambda sensor voltage", "LV", "V", 0, 5, 2, "AdcLambda");
            Add(EInfoValueId.InjectionTime, "Injection time", "INJ", "ms", 0, 100, 2, "InjTime");
            Add(EInfoValueId.IdlePos, "Idle valve position", "IAC", "%", 0, 100, 0, "IdlePos");
            // Converts absolute kPa to bar above an atmosphere taken as 100 kPa: MapKpa 250 gives
            // 1.5.
            Add(EInfoValueId.Boost, "Boost", "BST", "bar", -1, 4, 2, v => (v("MapKpa") - 100) / 100);
            Add(EInfoValueId.Lambda, "Lambda", "LAM", "", 0, 2, 2, "Lambda");
            // Lambda 1.0 gives 14.7.
            Add(EInfoValueId.Afr, "Air fuel ratio", "AFR", "", 0, 30, 1, v => v("Lambda") * 14.7);
            Add(EInfoValueId.Advance, "Ignition advance", "ADV", "°", -20, 60, 1, "Angle");
            Add(EInfoValueId.Speed, "Vehicle speed", "SPD", "km/h", 0, 300, 0, "Speed");
            Add(EInfoValueId.Gear, "Gear", "GEAR", "", -1, 8, 0, "GearNo");
            Add(EInfoValueId.Pedal, "Throttle position", "TPS", "%", 0, 100, 0, "Tps");
            Add(EInfoValueId.KnockRetard, "Knock retard", "KR", "°", 0, 64, 1, "KnockRetard");
            Add(EInfoValueId.KnockVoltage, "Knock sensor voltage", "KV", "V", 0, 5, 2, "KnockVoltage");
            Add(EInfoValueId.OilT, "Oil temperature", "OILT", "°C", -40, 200, 0, "OilT");
            Add(EInfoValueId.OilP, "Oil pressure", "OILP", "bar", 0, 25, 1, "OilP");
            Add(EInfoValueId.AtOilT, "ATF temperature", "ATF", "°C", -40, 200, 0, "ATTemp");
            Add(EInfoValueId.FuelT, "Fuel temperature", "FT", "°C", -40, 150, 0, "FuelT");
            Add(EInfoValueId.FuelP, "Fuel pressure", "FP", "kPa", 0, 1000, 0, "FuelDifPKpa");
            // Adds manifold pressure to the differential reading: 300 + 100 gives 400 kPa.
            Add(EInfoValueId.FuelAP, "Fuel absolute pressure", "FAP", "kPa", 0, 1500, 0, v => v("FuelDifPKpa") + v("MapKpa"));
            // The same sum less 100 kPa: 300 + 100 − 100 gives 300.
            Add(EInfoValueId.FuelDP, "Fuel pressure to atmosphere", "FDP", "kPa", -100, 1500, 0, v => v("FuelDifPKpa") + v("MapKpa") - 100);
            Add(EInfoValueId.FuelComposition, "Fuel composition", "FLEX", "%", 0, 100, 0, "FuelComposition");
            // A lifted comparison with a null side is false, so if either bank is missing the
            // result is Egt2's value, which is null when Egt2 is the one missing.
            Add(EInfoValueId.Egt, "Exhaust gas temperature", "EGT", "°C", 0, 1200, 0, v => v("Egt1") > v("Egt2") ? v("Egt1") : v("Egt2"));
            Add(EInfoValueId.Egt1, "Exhaust gas temperature bank 1", "EGT1", "°C", 0, 1200, 0, "Egt1");
            Add(EInfoValueId.Egt2, "Exhaust gas temperature bank 2", "EGT2", "°C", 0, 1200, 0, "Egt2");
            Add(EInfoValueId.FuelLevel, "Fuel level", "FUEL", "%", 0, 255, 0, "FuelLevel");
            Add(EInfoValueId.CurrFuelConsLHr, "Fuel consumption", "L/H", "l/h", 0, 100, 1, "Rashod");
            Add(EInfoValueId.CurrFuelCons, "Fuel consumption per 100 km", "L/100", "l/100km", 0, 100, 1, "CurrFuelCons");
            Add(EInfoValueId.TripFuelCons, "Trip fuel consumption", "TRIP L/100", "l/100km", 0, 100, 1, "TripFuelCons");
            Add(EInfoValueId.TripFuelUsed, "Trip fuel used", "TRIP L", "l", 0, 1000, 1, "TripFuel");
            Add(EInfoValueId.TripDistance, "Trip distance", "TRIP", "km", 0, 10000, 1, "TripPath");
            Add(EInfoValueId.BackPressure, "Back pressure", "BACKP", "kPa", 0, 510, 0, "BackPKpa");
        }

        void Add(EInfoValueId id, string description, string shortName, string unit, double min, double max, int precision, string key)
        {
            // Wraps the key in a calculation that reads just that key.
            Add(id, description, shortName, unit, min, max, precision, v => v(key));
        }

        /// <summary>
        /// calc reads the keys it needs through its argument; an absent key reads null, and so makes
        /// the value null.
        /// </summary>
        void Add(EInfoValueId id, string description, string shortName, string unit, double min, double max, int precision,
            Func<Func<string, double?>, double?> calc)
        {
            // A second Add for the same id replaces the earlier entry.
            values[id] = new InfoVal
            {
                Description = description,
                ShortName = shortName,
                Unit = unit,
                MinValidValue = min,
                MaxValidValue = max,
                Precision = precision,
                GetValue = () => calc(key => InfoContainer.Value.TryGetValue(key, out var v) ? v : (double?)null)
            };
        }

        /// <summary>
        /// An id not registered in the constructor throws KeyNotFoundException.
        /// </summary>
        public InfoVal this[EInfoValueId id] => values[id];

        public void Clear()
        {
            // Keeps the registered values; only the received data is dropped.
            InfoContainer.Clear();
        }

        public void ForEach(Action<KeyValuePair<EInfoValueId, InfoVal>> action)
        {
            foreach (var pair in values)
                action(pair);
        }

        public bool ContainsValue(InfoVal value) => values.ContainsValue(value);

        /// <summary>
        /// An InfoVal that is not in the map throws InvalidOperationException, so check it with
        /// ContainsValue first.
        /// </summary>
        public EInfoValueId IdFromValue(InfoVal value) => values.First(x => x.Value == value).Key;
    }
}
