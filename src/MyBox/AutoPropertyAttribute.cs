/*
 * A marker attribute for fields only; it carries no data.
 */
using UnityEngine;

namespace MyBox {
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class AutoPropertyAttribute : PropertyAttribute {
	}
}
