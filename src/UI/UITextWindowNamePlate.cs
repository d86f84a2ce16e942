/*
 * Text-window name plate; all of its behavior comes from UITextWindowOption unchanged.
 */
using UI.TextWindowExtention.Option;

namespace UI
{
    public class UITextWindowNamePlate : UITextWindowOption
    {

    }
}
