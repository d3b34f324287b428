// Stand-in for Rewired's Joystick: a connected pad with its hardware type GUID and two vibration motors.
using System;

namespace Rewired
{
    public class Joystick : Controller
    {
        private readonly Guid m_hardwareTypeGuid;
        private readonly bool m_supportsVibration;
        private float m_leftMotor;
        private float m_rightMotor;

        public Guid hardwareTypeGuid => m_hardwareTypeGuid;
        public bool supportsVibration => m_supportsVibration;

        internal Joystick(int controllerId, Guid hardwareTypeGuid, bool supportsVibration)
            : base(ControllerType.Joystick, controllerId)
        {
            m_hardwareTypeGuid = hardwareTypeGuid;
            m_supportsVibration = supportsVibration;
        }

        /// <summary>
        /// Motor levels are clamped to 0..1; a pad without vibration keeps its motors at 0.
        /// </summary>
        public void SetVibration(float leftMotorValue, float rightMotorValue)
        {
            if (!m_supportsVibration)
                return;
            m_leftMotor = Math.Clamp(leftMotorValue, 0f, 1f);
            m_rightMotor = Math.Clamp(rightMotorValue, 0f, 1f);
        }

        public void StopVibration()
        {
            m_leftMotor = 0f;
            m_rightMotor = 0f;
        }
    }
}
