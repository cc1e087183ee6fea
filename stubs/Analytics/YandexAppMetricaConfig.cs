// Stand-in for the Yandex AppMetrica SDK's YandexAppMetricaConfig (global struct), written for this project.
// src/YandexAppMetricaConfig.cs only names it in its ConfigUpdateHandler delegate; no member is used.
public struct YandexAppMetricaConfig
{
}
