using System;

/// <summary>
/// Класс, описывающий структуру данных о выручке в приложении.
/// Можно использовать для передачи информации об одной покупке или об одном полученном доходе.
/// Данные о выручке, посланные таким образом в приложение, не будут связанны с данными  <see cref="AppMetrica.ReportAppOpen"/>, <see cref="YandexAppMetrica.ReportEvent"/> или <see cref="UserProfile"/>
/// Для того чтобы каждое сообщение с выручкой можно было связать с сообщением со статистикой приложения, используйте <see cref="AppMetrica.ReportRevenue"/> или <see cref="AppMetrica.ReportAppOpen"/>.
/// </summary>
[Serializable]
public struct YandexAppMetricaRevenue {
    /// <param name="price">Стоимость одного товара или дохода за одно посещение, умножена на 1 000 000.
    /// Например, 100 рублей будет равно 100*1 000 000</param>
    /// <param name="currency">Трехбуквенный код валюты <see href="https://ru.wikipedia.org/wiki/ISO_4217">ISO 4217</see>,
    /// например, RUB, USD или EUR</param>
    [Obsolete("Outdated constructor. Use the YandexAppMetricaRevenue(decimal priceDecimal, string currency) instead.")]
    public YandexAppMetricaRevenue(double price, string currency) {
        // A struct constructor must assign every auto-property before it returns, so the members
        // this overload does not take are set to null explicitly.
        Price = price;
        // Exactly one of Price and PriceDecimal is non-null, and which one it is shows which
        // constructor built the value.
        PriceDecimal = null;
        Quantity = null;

        Currency = currency;

        ProductID = null;
        Receipt = null;
        Payload = null;
    }

    /// <param name="priceDecimal">Цена или доход за одно посещение, умноженное на 1 000 000. 
    /// Если число будет иметь больше 6 знаков после запятой, все последующие будут отрезаны.</param>
    /// <param name="currency">Трехбуквенный код валюты <see href="https://ru.wikipedia.org/wiki/ISO_4217">ISO 4217</see>,
    /// например, RUB, USD или EUR</param>
    public YandexAppMetricaRevenue(decimal priceDecimal, string currency) {
        // Same pattern as the older overload with the roles swapped: Price stays null and only the
        // decimal amount is kept.
        Price = null;
        PriceDecimal = priceDecimal;
        Quantity = null;

        // Currency and the price have private setters and can only be set here. Quantity,
        // ProductID, Receipt and Payload stay null until the caller assigns them.
        Currency = currency;

        ProductID = null;
        // Receipt is a nullable struct, so null means no receipt data at all rather than an empty
        // receipt.
        Receipt = null;
        Payload = null;
    }

    /// <summary>
    /// Цена товара или доход за одно посещение.
    /// </summary>
    /// <remarks>
    /// Устарел. Используется только свойством <see cref="PriceMicros"/>.
    /// </remarks>
    [Obsolete("The field is deprecated. Use the PriceMicros field instead.")]
    public double? Price { get;  private set; }

    /// <summary>
    /// Цена или доход за одно посещение, умноженное на 1 000 000.
    /// </summary>
    public decimal? PriceDecimal { get; private set; }

    /// <summary>
    /// Трехбуквенный код валюты <see href="https://ru.wikipedia.org/wiki/ISO_4217">ISO 4217</see>, например, RUB, USD или EUR
    /// </summary>
    public string Currency { get; private set; }

    /// <summary>
    /// Количество товара
    /// </summary>
    public int? Quantity { get; set; }

    /// <summary>
    /// Название товара
    /// </summary>
    public string ProductID { get; set; }

    /// <summary>
    /// Данные о платеже
    /// </summary>
    public YandexAppMetricaReceipt? Receipt { get; set; }

    /// <summary>
    /// Дополнительные данные, связанные с покупкой
    /// </summary>
    /// <remarks>
    /// Например, информация об акции, в рамках которой был приобретен данный продукт.
    /// </remarks>
    public string Payload { get; set; }
}

/// <summary>
/// Класс, описывающий полученные чеки и статьи расходов.
/// Позволяет передать в приложение информацию о данных статьи расходов.
/// </summary>
[Serializable]
public struct YandexAppMetricaReceipt {

    /// <summary>
    /// JSON with data
    /// </summary>
    public string Data { get; set; }

    /// <summary>
    /// Receipt signature, base64 string
    /// </summary>
    public string Signature { get; set; }

    /// <summary>
    /// Transaction identifier. Can be null
    /// </summary>
    /// <remarks>
    /// 1) If Google billing is used, then this value must be taken from in-app purchases (WrapperPurchase.getPurchaseToken())
    /// 2) If other types of billing are used, you should specify order identifier.
    /// 3) An order identifier is required for in-app sent from iOS and Android versions lower than Unity Plugins 2.9.3
    /// </remarks>
    public string TransactionID { get; set; }
}
