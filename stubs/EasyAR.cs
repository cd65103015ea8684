// Stand-in for the EasyAR SDK's target behaviours: no camera and no tracking. Track and Lose play
// the tracker's part by raising TargetFound and TargetLost.
using System;

namespace EasyAR
{
    public class TargetAbstractBehaviour : UnityEngine.MonoBehaviour
    {
        public event Action<TargetAbstractBehaviour> TargetFound;
        public event Action<TargetAbstractBehaviour> TargetLost;

        public void Track() => TargetFound?.Invoke(this);
        public void Lose() => TargetLost?.Invoke(this);
    }

    public class ImageTargetBehaviour : TargetAbstractBehaviour { }
}
