namespace Perception {
    /// <summary>
    /// The map camera driven by PerceptionInputController: screen deltas, 3D translation and
    /// zoom steps.
    /// </summary>
    public class PerceptionCameraController : CameraController {
        public void WorldMove(UnityEngine.Vector2 delta) {
            base.WorldMove(delta, true);
        }

        public void WorldTranslate(float x, float y, float z) {
            base.WorldTranslate(x, y);
        }

        public void CameraScale(float amount) {
            base.CameraScale((int)amount);
        }
    }
}
