// Stand-in for the Unity engine: UnityEngine.Camera (screen <-> world projection). Draws nothing; plays nothing.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		const float FieldOfView = 60f;
		float mAspect = -1f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; } = new Rect(0f, 0f, 1f, 1f);

		[Obsolete("use nearClipPlane")]
		public float near { get; set; } = 0.3f;

		// Width over height of the camera's part of the screen, unless set.
		public float aspect
		{
			get { return mAspect > 0f ? mAspect : (Screen.width * rect.width) / (Screen.height * rect.height); }
			set { mAspect = value; }
		}

		// The first enabled camera tagged "MainCamera", else the first camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
				{
					if (c.enabled && c.tag == "MainCamera")
						return c;
					if (first == null)
						first = c;
				}
				return first;
			}
		}

		[Obsolete("use Camera.main")]
		public static Camera mainCamera { get { return main; } }

		// Half height of the view at distance z in front of the camera.
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * (float)Math.Tan(FieldOfView * Math.PI / 360.0);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z);
			return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3((position.x / Screen.width - rect.x) / rect.width, (position.y / Screen.height - rect.y) / rect.height, position.z));
		}
	}
}
