using System;
using System.Text;
using IBM.Lib.xMgmtIntegrations.CommonHelpers;

namespace IBM.Lib.xMgmtIntegrations.LicMgmt
{
public class LicTokenDefs
{
  /*****************************************************
   * Windows registry location where token data        *
   * is stored.                                        *
   *****************************************************/
  public const string sBaseKey =
    "LocalMachine";
  public const string sSubKey =
    @"Software\IBM\Systems Management Integrations\License";

          
  /*****************************************************
   * The version of the license to validate against.   *
   * This is used to distinguish the appropriate       *
   * validation method used to validate the license.   *
   *                                                   *
   * The license version is prepended to the           *
   * feature descriptor.                               * 
   *****************************************************/
  public const string sLicenseVersionV1 =
"v1";
            
  /*****************************************************
   *                                                   *
   * The version 1 feature descriptor for              *
   * Management Software License Tokens.               *
   *                                                   *
   * Note: For v1, and each subsequent version of      *
   *       license tokens, the version for license     *
   *       tokens is prepended to the feature          *
   *       descriptor.                                 *
   *                                                   *
   *       For v1, the feature descriptor is 0002.     *
   *       The full designator is v1-0002.             *
   *                                                   *
   *****************************************************/
  public const ushort uFeatDescriptorTypeV1 =
    2;
  public const string sFeatDescriptorTypeV1 =
"0002";

  /*****************************************************
   * The name of the registry value where each license *
   * feature validation value is stored.               *
   *****************************************************/
  public const string sValidationRegValueNameV1 =
"v1-0002";
  public const string sValidationRegValueNameV1A =
"v1-0002.A";

  /*****************************************************
   * Class to represent a v1 License Token validation   *
   * registry value.  Each License Token will have a    *
   * 'v1-0002'-named registry value which holds         *
   * information about the tokens for that license      *
   * feature.                                           *
   *                                                    *
   * To make accessing the data easier, the data itself *
   * is broken-down and made available within the       *
   * 'ValidationRegValueV1' struct.                     *
   *****************************************************/
  public struct ValidationRegValueV1
  {
    public byte NumberOfFeatureLevels;
    public System.Collections.ArrayList FeatureLevels;

    /// <summary>
    /// Produces the 4n+1 layout read by ConvertBytesToToken: one count byte, then n Major/Minor
    /// pairs. FeatureLevels must be non-null and hold only FeatureLevelConstraintInformation_s, or
    /// the foreach cast throws.
    /// </summary>
    public byte[] toByteArray()
    {
      int iIter = 0;
      // The buffer is sized from FeatureLevels.Count, not NumberOfFeatureLevels, so the count byte
      // written next can disagree with the entries that follow; for example, 2 levels give 1 + 2*4
      // = 9 bytes.
      byte[] bReturnArray = new byte[1 + FeatureLevels.Count * 4];

      bReturnArray[iIter++] = NumberOfFeatureLevels;

      foreach (LicFileDefs.FeatureLevelConstraintInformation_s zFLevel 
               in FeatureLevels)
      {
        // Each 16-bit value is written high byte first, so Major 3 and Minor 10 become 00 03 00
        // 0A, which is the order ConvertBytesToToken reads back.
        bReturnArray[iIter++] =
          (byte)((zFLevel.Major & 0xFF00) >> 8);
        bReturnArray[iIter++] =
          (byte)((zFLevel.Major & 0xFF));
        bReturnArray[iIter++] =
          (byte)((zFLevel.Minor & 0xFF00) >> 8);
        bReturnArray[iIter++] =
          (byte)((zFLevel.Minor & 0xFF));
      }

      return bReturnArray;
    }

    /// <summary>
    /// Builds a tab-separated text form of the levels, such as "1.0\t2.5", and leaves out
    /// NumberOfFeatureLevels. With no levels the string stays empty.
    /// </summary>
    public byte[] toByteArrayForVB()
    {
      bool bFirst = true;
      string sReg = "";

      foreach (LicFileDefs.FeatureLevelConstraintInformation_s zFLevel
               in FeatureLevels)
      {
        // The first level has no leading tab, so tabs fall only between entries.
        if (bFirst == true)
        {
          sReg = zFLevel.Major + "." + zFLevel.Minor;
          bFirst = false;
        }
        else
        {
          sReg = sReg + "\t" + zFLevel.Major + "." + zFLevel.Minor;
        }
      }

      return GeneralHelper.GetBytes(sReg);
    }

    /// <summary>
    /// Shows the stored count, not the list length, so a mismatch between the two is visible here.
    /// </summary>
    override public string ToString()
    {
      string sReturnString =
        NumberOfFeatureLevels.ToString() + " levels: ";

      foreach (LicFileDefs.FeatureLevelConstraintInformation_s zFLevel
               in FeatureLevels)
      {
        sReturnString =
          sReturnString +
          zFLevel.Major + "." + zFLevel.Minor + " ";
      }

      return sReturnString;
    }
  };

  /*****************************************************
   * Function to convert a byte array to its           *
   * ValidationRegValueV1 struct representation in a   *
   * non-order specific manner.                        *
   *                                                   *
   * This removes the need to cast structs to a byte   *
   * array and back again.                             *
   *****************************************************/
  public static ValidationRegValueV1
    ConvertBytesToToken(byte[] bArray)
  { 
    // A struct starts with a null FeatureLevels, so an ArrayList is created before any length
    // check. An input that is rejected then still returns an empty list rather than null.
    ValidationRegValueV1 zVRV1 = new ValidationRegValueV1();

    // Zero out the object.
    zVRV1.NumberOfFeatureLevels = 0;
    zVRV1.FeatureLevels = new System.Collections.ArrayList();

    // The first byte denotes the number of feature levels, and each
    // feature level is 4 bytes (2 16-bit values for major and minor
    // code).
    //
    // So, a valid array will have 4n+1 bytes.
    if (bArray.Length > 0 &&
        (bArray.Length - 1) % 4 == 0)
    {
      LicFileDefs.FeatureLevelConstraintInformation_s zFLci;

      // The first byte will indicate the number of feature levels.
      zVRV1.NumberOfFeatureLevels = bArray[0];

      // Then start at the second byte, and process the first feature
      // level feature.
      int iIterator = 1;

      // The array is broken into each of the feature levels.
      while (iIterator < bArray.Length)
      {
        // Big-endian decode: bytes 01 02 give Major 0x0102, which is 258.
        zFLci.Major =
          (UInt16)(( bArray[ iIterator ] << 8 & 0xFF00 ) |
               ( bArray[ iIterator + 1 ] & 0x00FF ));
        zFLci.Minor =
          (UInt16)(( bArray[ iIterator + 2 ] << 8 & 0xFF00 ) |
               ( bArray[ iIterator + 3 ] & 0x00FF ));

        zVRV1.FeatureLevels.Add(zFLci);

        iIterator = iIterator + 4;
      }
    }

    return zVRV1;
  }
  
};

};
