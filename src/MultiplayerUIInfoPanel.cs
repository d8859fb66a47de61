/// <summary>
/// A single-screen UI panel that adds nothing to UISingleScreenBase.
/// </summary>
public class MultiplayerUIInfoPanel : UISingleScreenBase
{
}
