using UnityEngine;

// Marks a string field to be edited as a multi-line text in the inspector.
public class LongTextAttribute : PropertyAttribute
{
}
