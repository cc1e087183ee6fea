/*
 * Lets sliders tune six parallax layer speeds at run time and shows each value as text. It can
 * also move the camera and layers back to their starting positions. Start records those positions
 * and copies each speed into its slider and label before it wires the listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParallaxEditor : MonoBehaviour
{
    public Text[] texts;
    private float[] values;
    public ParallaxMove[] parallaxMove;
    public Slider[] sliders;
    public Transform[] layers;
    private Vector3[] layerPositions;
    public Transform cameraTrans;
    private Vector3 cameraPosition;

    /// <summary>
    /// texts, sliders and layers need at least parallaxMove.Length entries, and listeners are wired
    /// for six sliders, so each array needs six entries.
    /// </summary>
    void Start()
    {
        layerPositions = new Vector3[parallaxMove.Length];
        cameraPosition = cameraTrans.position;

        for (int i = 0; i < parallaxMove.Length; i++)
        {
            texts[i].text = parallaxMove[i].speedCoefficient.ToString("0.00");
            sliders[i].value = parallaxMove[i].speedCoefficient;
            layerPositions[i] = layers[i].position;
        }

        sliders[0].onValueChanged.AddListener(ChangeValue0);
        sliders[1].onValueChanged.AddListener(ChangeValue1);
        sliders[2].onValueChanged.AddListener(ChangeValue2);
        sliders[3].onValueChanged.AddListener(ChangeValue3);
        sliders[4].onValueChanged.AddListener(ChangeValue4);
        sliders[5].onValueChanged.AddListener(ChangeValue5);
    }

    /// <summary>
    /// Each handler shows the value to two decimals (0.456 becomes "0.46") and writes it straight
    /// to the matching layer's speed.
    /// </summary>
    private void ChangeValue0(float arg0)
    {
        texts[0].text = arg0.ToString("0.00");
        parallaxMove[0].speedCoefficient = arg0;
    }

    private void ChangeValue1(float arg0)
    {
        texts[1].text = arg0.ToString("0.00");
        parallaxMove[1].speedCoefficient = arg0;
    }

    private void ChangeValue2(float arg0)
    {
        texts[2].text = arg0.ToString("0.00");
        parallaxMove[2].speedCoefficient = arg0;
    }

    private void ChangeValue3(float arg0)
    {
        texts[3].text = arg0.ToString("0.00");
        parallaxMove[3].speedCoefficient = arg0;
    }

    private void ChangeValue4(float arg0)
    {
        texts[4].text = arg0.ToString("0.00");
        parallaxMove[4].speedCoefficient = arg0;
    }

    private void ChangeValue5(float arg0)
    {
        texts[5].text = arg0.ToString("0.00");
        parallaxMove[5].speedCoefficient = arg0;
    }

    /// <summary>
    /// Restores the camera and layer positions captured in Start.
    /// </summary>
    public void ResetPositions()
    {
        cameraTrans.position = cameraPosition;
        for (int i = 0; i < parallaxMove.Length; i++)
        {
            layers[i].position = layerPositions[i];
        }
    }
}
