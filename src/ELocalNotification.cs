/*
 * The local notifications the game schedules; each value is its notification id.
 */
public enum ELocalNotification
{
    FreeGift,
    Quest,
    day2,
    day7,
    day20,
    day30,
    day45
}
