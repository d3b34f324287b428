/*
 * Authored rumble: an intensity curve scaled per motor over a duration, together with the group,
 * priority, pause and loop settings that InputWrapper reads while playing it.
 */
using UnityEngine;

namespace ObvoLin.Input
{
    [CreateAssetMenu(menuName = "ObvoLin/Input/RumbleData")]
    public class RumbleData : ScriptableObject
    {
        public AnimationCurve   IntensityCurve;
        public float            LeftMotor;
        public float            RightMotor;
        public float            Time;
        public TextAsset        SwitchRumbleData;
        public int              RumbleGroup = 0;
        public int              Priority = 0;
        public bool             Pausable = false;
        public bool             IsLooped = false;

        public void GetIntensity(float currentTime, out float left, out float right)
        {
            // Normalizes elapsed time to 0..1 over Time. Example: Time 2 and currentTime 1
            // evaluate the curve at 0.5; a curve value of 0.8 with LeftMotor 1 and RightMotor 0.5
            // gives left 0.8 and right 0.4.
            float f = Mathf.Clamp(currentTime / Time, 0,1);
            float i = IntensityCurve.Evaluate(f);
            right = i * RightMotor;
            left = i * LeftMotor;
        }
        
    }
}
