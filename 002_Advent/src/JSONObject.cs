/// <summary>
/// Payload of the "VictoryAnimationTriggered" event sent by Memory Lights; it carries nothing, as
/// the listener (VictoryAnimationController) ignores it.
/// </summary>
public class JSONObject
{
}
