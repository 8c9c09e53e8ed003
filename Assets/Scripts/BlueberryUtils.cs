/*
 * Helpers for physics queries and vector math. RaycastAllForPlatform uses RayCastHitComparer to
 * sort hits nearest first. RotateVector builds its result from Perpendicular and Parallel. The
 * other methods stand alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

public class BlueberryUtils{

	private const float DropFromWallMinDotValue = 0.95f;

	/// <summary>
	/// Orders boxed RaycastHit values by ascending distance, for use with the non-generic
	/// Array.Sort.
	/// </summary>
	public class RayCastHitComparer : IComparer {
		
		int IComparer.Compare(System.Object a, System.Object b) {
			if (((RaycastHit)a).distance < ((RaycastHit)b).distance) {
				return -1;
			}
			else if (((RaycastHit)a).distance > ((RaycastHit)b).distance) {
				return 1;
			}
			else {
				return 0;
			}
		}
		
		public static IComparer SorHit() {
			return new RayCastHitComparer();
		}
		
	}


    /// <summary>
    /// Sorting lets nearer hits without the "Groundable" tag be skipped, so the first tagged hit
    /// returned is the nearest one. If none is found, Hit keeps its default value and the result is
    /// false.
    /// </summary>
    public static bool RaycastAllForPlatform(Ray Ray, out RaycastHit Hit, float Distance){
		Hit = new RaycastHit();
		RaycastHit[] HitList = Physics.RaycastAll (Ray, Distance);
		Array.Sort(HitList, RayCastHitComparer.SorHit());
		foreach (RaycastHit MyHit in HitList) {
			if(MyHit.transform.tag == "Groundable"){
				Hit = MyHit;
				return true;
			}
		}
		return false;
	}

	
	/// <summary>
	/// Rotates in the XY plane and always drops z. For example, (1,0,5) rotated by 90 gives about
	/// (0,1,0).
	/// </summary>
	public static Vector3 RotateVector2d(Vector3 Vec, float Angle){
		return new Vector3(Mathf.Cos(Mathf.Deg2Rad * Angle) * Vec.x - Mathf.Sin(Mathf.Deg2Rad * Angle) * Vec.y,
		                   Mathf.Sin(Mathf.Deg2Rad * Angle) * Vec.x + Mathf.Cos(Mathf.Deg2Rad * Angle) * Vec.y,
		                   0.0f);
	}

	/// <summary>
	/// The smaller value goes in the low 32 bits and the larger in the high bits. For example,
	/// (3,5) and (5,3) both give 5*2^32+3.
	/// </summary>
	static public long GetUniqueID(int x,int y){
		//this way it's the same value for de pair x,y than for y,x
		return x > y ? (uint) y | ((long) x) << 32 : (uint) x | ((long) y) << 32; 
		
	}

	/// <summary>
	/// A flat floor normal (0,1,0) gives a dot of 1, so the result is false. A wall normal (1,0,0)
	/// gives 0, so the result is true. For unit normals, true means a tilt of more than about 18
	/// degrees from up.
	/// </summary>
	public static bool IsNormalIsDropable(Vector3 Normal){
		float dot = Vector3.Dot(Normal, Vector3.up);
		return (dot < DropFromWallMinDotValue);
	}

	//from http://wiki.unity3d.com/index.php?title=3d_Math_functions#Rotating_vectors_in_3d_space
	public static Vector3 RotateVector(float AngleDeg, Vector3 VecToRotAbout, Vector3 VecToRotate) {
		// This splits the vector into parts along and across the axis, then turns only the across
		// part. That holds only when the axis has unit length, because Parallel does not normalize
		// it.
		Vector3 P;

		float c = Mathf.Cos(Mathf.Deg2Rad * AngleDeg);
		float s = Mathf.Sin(Mathf.Deg2Rad * AngleDeg);

		P = Perpendicular(VecToRotate,VecToRotAbout) * c + Vector3.Cross(VecToRotAbout,VecToRotate) * s;
		P = P + Parallel(VecToRotate,VecToRotAbout);
		return P;
	}

	public static Vector3 Perpendicular(Vector3 vec, Vector3 axis) {
		return vec - BlueberryUtils.Parallel(vec,axis);
	}

	public static Vector3 Parallel(Vector3 vec, Vector3 axis) {
		return axis * Vector3.Dot(vec,axis);
	}


}
