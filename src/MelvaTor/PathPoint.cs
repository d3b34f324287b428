/*
 * A named waypoint with facing and entry data; points that opt in with RegisterWithLevel join a
 * static list looked up by name, and leave it on destroy. GetPoint may hand off to the nearest of
 * its linked Points, and GetFacingDirection can turn toward a target relative to the player.
 */
using ObvoLin.Animation;
using System.Collections.Generic;
using UnityEngine;

namespace MelvaTor
{
	public class PathPoint : MonoBehaviour
	{
		#region Static Controller
		static List<PathPoint> loadedPoints = new List<PathPoint>();

		public static PathPoint FindPoint(string name)
		{
			// Returns null when no loaded point has the name.
			return loadedPoints.Find(item=> item.PointName == name);
		}

		static void AddPoint(PathPoint p)
		{
			// Empty names and names already taken are logged and rejected, so the first point
			// registered under a name keeps it.
			if(string.IsNullOrEmpty(p.PointName))
			{
				Debug.LogError(string.Format("Attempt to add path point without name"), p.gameObject);
				return;
			}

			if (loadedPoints.Exists(item=> item.PointName == p.PointName))
			{
				Debug.LogError(string.Format("Attempt to add path point with same name: {0}", p.PointName), p.gameObject);
				return;
			}

			loadedPoints.Remove(p);
			loadedPoints.Add(p);
		}

		static void RemovePoint(PathPoint p)
		{
			loadedPoints.Remove(p);
		}
		#endregion


		[SerializeField]
		private FacingDirection Facing = FacingDirection.None;
		public FacingDirection facingDirection { get { return Facing; } }

		public string PointName = "unset";
		public Transform FacingTarget;
		public Vector2 EnterDirection;
		public bool RegisterWithLevel;
		public bool GoalHorizontalOnly;
		public bool UseClosest;
		public Vector2 MinMaxRadius = new Vector2(0.1f, 0.1f);

		public PathPoint[] Points;

		public bool SetCollisionDepth = false;
		public float CollisionDepth = 0;
		public float CollisionDepthRadius = 10;

		public float CameraDepth = 0;

		private void Awake()
		{
			if (RegisterWithLevel)
			{
				AddPoint(this);
			}
		}

		private void OnDestroy()
		{
			// Removing a point that was never registered finds nothing and changes nothing.
			RemovePoint(this);
		}

		public void TeleportedTo()
		{

		}

		[SerializeField]
		private FMODUnity.EventReference _enteredSfx;

		public PathPoint GetPoint(Vector3 playerPos)
		{
			if (UseClosest)
			{
				int closest = -1;

				// Starts from this point's own distance, so a linked point wins only if strictly
				// closer: with this point 3 away (9 squared) and a link 2 away (4), the link is
				// returned; ties keep this point.
				float closestDist = (transform.position - playerPos).sqrMagnitude;

				for (int i = 0; i < Points.Length; i++)
				{
					float d = (Points[i].transform.position - playerPos).sqrMagnitude;
					if(d < closestDist)
					{
						closestDist = d;
						closest = i;
					}
				}

				if(closest >= 0)
					return Points[closest];
			}

			return this;
		}

		public FacingDirection GetFacingDirection(Vector3 playerPos)
		{
			FacingDirection f = facingDirection;

			if (FacingTarget != null)
			{
				// A target left of the player gives Left; one right of or level with the player
				// gives Right.
				if (FacingTarget.position.x < playerPos.x)
					f = FacingDirection.Left;
				else
					f = FacingDirection.Right;
			}

			return f;
		}

		public Vector3 GetFinalPosition()
		{
			return transform.position;
		}

		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, MinMaxRadius.x);

			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position, MinMaxRadius.y);
		}

		void OnDrawGizmos()
		{
			Gizmos.DrawIcon(transform.position, "MelvaTor/PathPoint.png", true);
			if (EnterDirection != Vector2.zero)
			{

			}
		}
	}
}
