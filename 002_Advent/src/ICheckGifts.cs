/// <summary>
/// Asks the server which digital gifts the account owns and acts on the answer; checkingAgain
/// marks a repeat check made from the activation page.
/// </summary>
public interface ICheckGifts
{
    void CheckOwnedDigitalGifts(bool checkingAgain = false);
}
