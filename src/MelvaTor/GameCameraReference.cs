/*
 * Asset that holds the GameCamera that registered itself last, so other objects can reach it.
 */
using UnityEngine;

namespace MelvaTor
{
    [CreateAssetMenu(menuName = "MelvaTor/Game/CameraReference")]
    public class GameCameraReference : ScriptableObject
    {
        public GameCamera camera { get; private set; }

        public void Register(GameCamera c)
        {
            camera = c;
        }
    }
}
