using UnityEngine;

/// <summary>
/// Tags a serialized field. The constructor flag is exposed as DrawName for a property drawer to
/// read.
/// </summary>
public class DummyPropertyAttribute : PropertyAttribute
{
    private bool m_drawName;

    public bool DrawName
    {
        get { return m_drawName; }
    }

    public DummyPropertyAttribute(bool drawName)
    {
        m_drawName = drawName;
    }
}

public class DummyComponentAttribute : MonoBehaviour
{
    [DummyProperty(true)]
    public string dummyEditorField3;

    public string textField;

    /// <summary>
    /// The two tagged fields pass opposite DrawName values.
    /// </summary>
    [DummyProperty(false)]
    public string dummyEditorField2;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
