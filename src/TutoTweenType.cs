/// <summary>
/// Tween recipes that TutorialAnimation builds on its hint sprites.
/// </summary>
public enum TutoTweenType
{
    arrow,
    arrow_click,
    hand_click,
    cursor_click,
    mouse_click_right,
    mouse_click_left,
    hand_click_and_hold,
    number_zero,
    number_one,
    number_two,
    thief_walking,
    thief_caught,
    thief_shake_left,
    thief_shake_right,
    tweenArrowThief,
    bounce,
}
