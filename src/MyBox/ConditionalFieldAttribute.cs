/*
 * A field attribute naming another field to check, with an inverse flag and the values to compare
 * against.
 */
using System.Linq;
using UnityEngine;

namespace MyBox {
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class ConditionalFieldAttribute : PropertyAttribute {
		public readonly string FieldToCheck;
		public readonly string[] CompareValues;
		public readonly bool Inverse;

		public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues) {
			FieldToCheck = fieldToCheck;
			Inverse = inverse;
			// Values are stored as upper-case text, so true becomes "TRUE" and an enum member
			// Coins becomes "COINS"; a null value throws here.
			CompareValues = compareValues.Select(c => c.ToString().ToUpper()).ToArray();
		}

	}
}
