namespace Invent.Info
{
    /// <summary>
    /// Ids are positional from Rpm = 0; inserting or moving a member changes the number of every
    /// member after it.
    /// </summary>
    public enum EInfoValueId
    {
        Rpm,
        Map,
        Battery,
        Clt,
        Iat,
        LambdaCorrFast,
        LambdaCorrSlow,
        LambdaVoltage,
        InjectionTime,
        IdlePos,
        Boost,
        Lambda,  //Уровень обеднения/обогощения смеси. Меньше 1 - бедная, больше 1 - богатая
        Afr,   //Воздушно-топливное соотношение
        Advance,
        Speed,
        Gear,
        Pedal,
        KnockRetard,
        KnockVoltage,
        OilT,           //Температура масла
        OilP,           //Давление масла
        AtOilT,         //Температура ATF
        FuelT,          //Температура топлива
        FuelP,          //Давление топлива
        FuelAP,         //Абсолютное давление в магистрале
        FuelDP,         //Давление относительно атмосферного
        FuelComposition,  //Композиция топливной смеси для флекстоплива
        Egt,   //Exhaust Gas Temperature - температура выхлопных газов
        Egt1,  //Exhaust Gas Temperature pre bank 1 - температура выхлопных газов Bank 1
        Egt2,  //Exhaust Gas Temperature pre bank 2 - температура выхлопных газов Bank 2
        FuelLevel,
        CurrFuelConsLHr, //Текущий расход топлива в литрах/час
        CurrFuelCons, //Текущий расход в л/100 км
        TripFuelCons, //Расход топлива за поездку в л/100 км
        TripFuelUsed, //Расход топлива в литрах за поездку
        TripDistance, //Пройденное растояние
        BackPressure,

        /// <summary>
        /// Count is 37, one past BackPressure; it must stay last to equal the number of real ids.
        /// </summary>
        Count
    };
}
