// Stand-in for the Unity engine: vectors, colours and the maths the game calls.
namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y){
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public static implicit operator Vector3(Vector2 v){
			return new Vector3(v.x, v.y, 0f);
		}

		public static implicit operator Vector2(Vector3 v){
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0f){
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b){
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b){
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d){
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b){
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta){
			Vector3 d = target - current;
			float length = (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
			if(length <= maxDistanceDelta || length == 0f) return target;
			return current + d * (maxDistanceDelta / length);
		}
	}

	public struct Quaternion {
		/// <summary>
		/// This Quaternion has no fields, so identity holds no rotation data, unlike Unity's, whose
		/// identity has w set to 1.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f){
		}

		public static Color white { get { return new Color(1f, 1f, 1f); } }
	}

	public struct Bounds {
		public Vector3 center;
	}

	public static class Mathf {
		public static float Abs(float f){
			return System.Math.Abs(f);
		}

		public static float Round(float f){
			return (float)System.Math.Round(f);
		}
	}

	public static class Random {
		static readonly System.Random Generator = new System.Random();

		public static int Range(int min, int max){
			return Generator.Next(min, max);
		}
	}
}
