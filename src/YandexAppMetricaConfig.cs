/*
 * Declares a callback type that receives the config object, plus enums for font variants and
 * dialog conditions.
 */
using UnityEngine;

public delegate void ConfigUpdateHandler(YandexAppMetricaConfig config);

public enum CustomFontType { regualar, regularExtended, thai}

[System.Serializable]
public enum DialogConditionType { NONE, MAIN_HUB_ENABLED, TUTORIAL}
