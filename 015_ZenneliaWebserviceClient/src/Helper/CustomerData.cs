using System;
using System.Globalization;

namespace Zennelia.Webservice.Client.Helper
{
	/// <summary>
	/// Klasse zum Ermitteln der Produkte
	/// </summary>
	public class CustomerData
	{
    /// <summary>
    /// Encoding is (count + 6) * 3 as uppercase hex, e.g. 4 becomes 30, "1E". Changing either
    /// constant invalidates all stored values.
    /// </summary>
    private const int FirstModifier = 6;
    private const int SecondModifier = 3;

		/// <summary>
		/// Ermittlung der Kundennummer
		/// </summary>
		/// <returns></returns>
		public static int GetCustomerNumber()
		{
      return Controller.Helper.CustomerData.GetCustomerNumber();
		}

    /// <summary>
    /// Ermittlung des Kundennamens
    /// </summary>
    /// <returns></returns>
    public static string GetCustomerName()
    {
      return Controller.Helper.CustomerData.GetCustomerName();
    }

    /// <summary>
    /// Verschlüsselt die Anzahl Produkt-Lizenzen mit dem angegebenen Produktcode (in Modulen pro Produkt).
    /// </summary>
    /// <param name="licenceCount">Anzahl Lizenzen in Modulen pro Produkt.</param>
    /// <returns>Eine hexadezimale Zahl, die die Anzahl Lizenzen in Modulen pro Produkt enthält.</returns>
    public static string EncodeCount(int licenceCount)
    {
      return ((licenceCount + FirstModifier) * SecondModifier ).ToString("X");
    }

    /// <summary>
    /// Entschlüsselt den Wert <paramref name="licenceCount"/> in ein Dezimalwert.
    /// </summary>
    /// <param name="licenceCount">Verschlüsselte Wert als Hex-String.</param>
    /// <returns>Anzahl Lizenzen in Modulen pro Produkt.</returns>
    public static int DecodeCount(string licenceCount)
    {
      // Inverse of EncodeCount: "1E" is 30, 30 / 3 - 6 = 4. Integer division drops any remainder,
      // so a value not made by EncodeCount still decodes without error.
      return (int.Parse(licenceCount, NumberStyles.HexNumber) / SecondModifier) - FirstModifier;
    }    
	}
}
