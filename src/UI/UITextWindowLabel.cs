/*
 * Text-window body label; all of its behavior comes from UITextWindowOption unchanged.
 */
using UI.TextWindowExtention.Option;

namespace UI
{
    public class UITextWindowLabel : UITextWindowOption
    {
    }
}
