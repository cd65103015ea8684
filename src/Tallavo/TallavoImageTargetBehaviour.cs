using EasyAR;

namespace Tallavo
{
    /// <summary>
    /// The project's image target. Handlers listen to its TargetFound and TargetLost events.
    /// </summary>
    public class TallavoImageTargetBehaviour : ImageTargetBehaviour
    {
    }
}
