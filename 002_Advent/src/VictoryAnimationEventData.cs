/// <summary>
/// Payload of the "VictoryAnimationTriggered" event sent by Four in a Row; it carries nothing, as
/// the listener (VictoryAnimationController) ignores it.
/// </summary>
public class VictoryAnimationEventData
{
}
