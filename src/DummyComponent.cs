/*
 * Component with two public string fields, serialized and editable in the inspector.
 */
using UnityEngine;

public class DummyComponent : MonoBehaviour
{
   public string dummyEditorField1;
   public string dummyEditorField2;
}
