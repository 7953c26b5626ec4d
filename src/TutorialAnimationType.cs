/// <summary>
/// Tutorial hints that TutorialAnimation can show. Saved by name.
/// </summary>
public enum TutorialAnimationType
{
    none,
    arrow_up,
    arrow_up_left,
    arrow_up_right,
    arrow_down,
    arrow_down_right,
    arrow_down_click,
    arrow_on_top_up_left,
    arrow_on_top_up_right,
    arrow_on_top_down,
    arrow_on_top_down_right,
    arrow_on_top_right,
    camel,
    elephant,
    destroy,
    joy,
    gold,
    click_and_hold,
    click_only,
    thief,
    thief_freeze,
    thief_shake,
    embellish_flies_to_worker,
    embellish_flies_to_sanctuary_joy,
}
