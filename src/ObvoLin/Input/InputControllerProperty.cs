/*
 * Marker PropertyAttribute tagging fields that hold controller mapping IDs.
 */
using System;
using UnityEngine;

namespace ObvoLin.Input
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class InputControllerProperty : PropertyAttribute
	{
		
	}
}
