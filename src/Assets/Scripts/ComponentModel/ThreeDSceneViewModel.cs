/*
 * Intermediate base for interactable 3D scene view models; adds nothing.
 */
namespace Ixvalin.ComponentModel
{
    public abstract class ThreeDSceneViewModel : InteractableSceneViewModel
    {
        protected ThreeDSceneViewModel()
        {
        }
    }
}
