/// <summary>
/// The eight phases of the moon in the order of one lunar cycle, as TimeUtils works them out for a
/// date; the moon phase achievement names one of them.
/// </summary>
public enum MoonPhases
{
    New,
    WaxingCrescent,
    FirstQuarter,
    WaxingGibbous,
    Full,
    WaningGibbous,
    LastQuarter,
    WaningCrescent
}
