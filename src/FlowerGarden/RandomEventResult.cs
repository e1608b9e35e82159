/*
 * Holds the outcome of a random event: whether to show a titled message, and which pot index to
 * switch to.
 */
namespace FlowerGarden {
public struct RandomEventResult
{
    public bool m_displayMessage;
    public int m_potToSwitchTo;

    public string m_title;
    public string m_message;

    /// <summary>
    /// The int argument is unused; it only allows an explicit constructor that sets no message, pot
    /// −1 and null texts.
    /// </summary>
    public RandomEventResult(int parameterless)
    {
        m_displayMessage = false;
        m_potToSwitchTo = -1;
        m_title = null;
        m_message = null;
    }
}
} //namespace FlowerGarden
