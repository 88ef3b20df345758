/*
 * Builds and checks an identifier tied to this machine and to a customer number: four
 * five-character hex groups followed by a check number. GetValue and GetFakeValue pass
 * registry-derived info and the machine name to GetHash. GetHash takes parts of three MD5 hashes
 * and adds GetCheckDigit. ValidIdentifier recomputes that check number from the groups, then
 * compares the third group with the given customer number's fragment.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Zennelia.Webservice.Controller.Helper;

namespace Zennelia.Webservice.Client.Helper
{
  public class UniqueIdentifier
  {
    /// <summary>
    /// Holds the identifier from the latest GetValue or GetFakeValue call; each call overwrites it.
    /// </summary>
    private static String _identifier = String.Empty;

    public static String GetValue()
    {
      _identifier = GetHash("ComputerInfo >> " +
                            Registry.GetUniqueIdentifierInfo() +
                            "\nNAME >> " +
                            System.Environment.MachineName,
                            System.Environment.MachineName);

      return _identifier;
    }

    /// <summary>
    /// Uses the same input text as GetValue, but appends the modifier only to the machine name
    /// hashed for the fourth group. Only that group and the check number differ, and the result
    /// still passes ValidIdentifier.
    /// </summary>
    public static String GetFakeValue(int modifier)
    {
      _identifier = GetHash("ComputerInfo >> " +
                            Registry.GetUniqueIdentifierInfo() +
                            "\nNAME >> " +
                            System.Environment.MachineName,
                            System.Environment.MachineName + modifier.ToString());

      return _identifier;
    }
    
    /// <summary>
    /// Prüfziffer berechnen
    /// </summary>
    /// <param name="indentifier">Ohne Bindestriche</param>
    /// <returns></returns>
    private static int GetCheckDigit(String indentifier)
    {
      int check = 0;
      // Weights each character code by its position, so the first character adds nothing; for
      // example "AB" gives 65*0 + 66*1 = 66.
      for (int i = 0; i < indentifier.Length; i++)
      {
        check += Convert.ToInt32(indentifier[i]) * i;
      }

      // Keeps the result between 0 and 119, so the trailing number has one to three digits.
      return (check % 120);
    }
    /// <summary>
    /// Prüft die Kundennummer zum HashCode in der ersten Zeile
    /// </summary>
    /// <param name="indentifier"></param>
    /// <param name="customerNumber"></param>
    /// <returns></returns>
    private static bool ValidCustomerNumber(String indentifier, String customerNumber)
    {
      // Offset 12 is where the third group starts, after two five-character groups and two dashes.
      String customerHash = indentifier.Substring(12, 5);
      if (GetCustomerNumberHash(customerNumber) == customerHash)
        return true;

      return false;
    }

    public static Validation ValidIdentifier(String indentifier, String customerNumber)
    { 
      Validation valid = Validation.NoMatch;
      try
      {
        // Everything after the last dash is the check number. With no dash, the whole text is
        // parsed, and the Substring on the next line gets a negative length and throws.
        int check = Convert.ToInt32(indentifier.Substring(indentifier.LastIndexOf('-') + 1, (indentifier.Length - (indentifier.LastIndexOf('-') + 1))));
        String ids = indentifier.Substring(0, indentifier.Length - (indentifier.Length - indentifier.LastIndexOf('-')));
        ids = ids.Replace("-", "");

        if (check == GetCheckDigit(ids))
          valid = Validation.Match;
      
        if (valid == Validation.Match) 
        {
          // Prüfziffer hat funktioniert, nun noch Kundennummer prüfen
          if (!ValidCustomerNumber(indentifier, customerNumber))
            valid = Validation.CustomerNoMatch;
        }
      }
      catch (FormatException)
      {
        // Bei einer fehlerhaften Eingabe des Benutzers, erhalten wir eine Exception.
        // Wir müssen diese jedoch nicht behandeln, da der Wert "Falsch" bereits in der
        // Variablen eingetragen ist - daher fangen wir hier nur die Exception ab.
      }
      catch (ArgumentOutOfRangeException)
      {
      }
      
      return valid;
    }

    private static String GetCustomerNumberHash(String customerNumber)
    {
      System.Security.Cryptography.MD5CryptoServiceProvider m = new MD5CryptoServiceProvider();

      byte[] identifierBytes = System.Text.Encoding.Default.GetBytes(customerNumber);
      String identifierHash = BitConverter.ToString(m.ComputeHash(identifierBytes)).Replace("-", "");
      
      // Picks five of the 32 hex characters (positions 5, 11, 12, 22, 23), the same length as the
      // other groups.
      return identifierHash.Substring(5, 1) + identifierHash.Substring(11, 2) + identifierHash.Substring(22, 2);
    }

    private static String GetHash(String identifier, String machineName)
    {   
      MD5CryptoServiceProvider md5CrpytoProvider = new MD5CryptoServiceProvider();
      byte[] identifierBytes = System.Text.Encoding.Default.GetBytes(identifier);

      byte[] md5HashIdentifierBytes = md5CrpytoProvider.ComputeHash(identifierBytes);
      byte[] machineNameBytes = System.Text.Encoding.Default.GetBytes(machineName);
      byte[] md5HashMachineNameBytes = md5CrpytoProvider.ComputeHash(machineNameBytes);

      String identifierHash = BitConverter.ToString(md5HashIdentifierBytes).Replace("-", "");
      String machineNameHash = BitConverter.ToString(md5HashMachineNameBytes).Replace("-", "");
      String machineNameHash5 = machineNameHash[3].ToString() + machineNameHash[8].ToString() + machineNameHash[11].ToString() + machineNameHash[17].ToString() + machineNameHash[23].ToString();
      // Groups are identifier hash characters 0-2 and 13-14, character 8 and 15-18, the customer
      // number fragment, and machine name hash characters 3, 8, 11, 17 and 23.
      String identifierHashShort = String.Format("{0}-{1}-{2}-{3}", identifierHash.Substring(0, 3) + identifierHash.Substring(13, 2), identifierHash.Substring(8, 1) + identifierHash.Substring(15, 4), GetCustomerNumberHash(CustomerData.GetCustomerNumber().ToString()), machineNameHash5);
      int check = GetCheckDigit(identifierHashShort.Replace("-", ""));

      return identifierHashShort + "-" + check.ToString();
    }

  }
  
  /// <summary>
  /// Match means the check number and customer fragment agree. CustomerNoMatch means only the check
  /// number agreed.
  /// </summary>
  public enum Validation { Unknown, NoMatch, Match, CustomerNoMatch };
}
