/*
 * Defines the in-memory shapes of license files and single license keys as nested structs, plus
 * the enums for their type codes. Each descriptor carries a size, a numeric type code, and a
 * description size and text; its payload is held as Object, so its real type depends on that code.
 * The only struct with behaviour is the Major.Minor feature level, which has equality, hashing and
 * an ordering that compares Major before Minor.
 */
using System;

namespace IBM.Lib.xMgmtIntegrations.LicMgmt
{
public class LicFileDefs
{
  /*****************************************************
   * Defined License Token types : version 1           *
   *****************************************************/
  public const byte LicenseType = 0;

  /*****************************************************
   * Our structure for the feature level to represent  *
   * the Major.Minor value.  These are stored in the   *
   * registry, and in the license file.                *
   *****************************************************/
  public struct FeatureLevelConstraintInformation_s
  {
      /// <summary>
      /// Major outranks Minor in every ordering operator below, so it is the first value compared.
      /// </summary>
      public UInt16 Major;
      public UInt16 Minor;

      /// <summary>
      /// Field-by-field equality with no boxing; the ==, !=, &lt;= and &gt;= operators all go
      /// through this overload.
      /// </summary>
      public bool Equals(FeatureLevelConstraintInformation_s flci)
      {
          return ((flci.Major == this.Major) && (flci.Minor == this.Minor));
      }

      public override bool Equals(Object obj)
      {
          // Gives false for null or any other type, so the cast to the struct only runs once the
          // type check has passed.
          return (obj is FeatureLevelConstraintInformation_s &&
                  Equals((FeatureLevelConstraintInformation_s)obj));
      }

      public override int GetHashCode()
      {
          // XOR of two 16-bit values always fits in an int, but different levels can share a hash:
          // 1.2 and 2.1 both give 3. Equals still tells them apart.
          return (int)(Major ^ Minor);
      }

      public static bool operator ==(
          FeatureLevelConstraintInformation_s flci_a,
          FeatureLevelConstraintInformation_s flci_b)
      {
          return (flci_a.Equals(flci_b));
      }

      public static bool operator !=(
          FeatureLevelConstraintInformation_s flci_a,
          FeatureLevelConstraintInformation_s flci_b)
      {
          return (!flci_a.Equals(flci_b));
      }

      public static bool operator <(
          FeatureLevelConstraintInformation_s flci_a,
          FeatureLevelConstraintInformation_s flci_b)
      {
          // Lexicographic order: 1.9 < 2.0 because Major decides first, and 2.3 < 2.10 because
          // Minor is compared as a number (3 < 10), not as text.
          return ( ( flci_a.Major < flci_b.Major ) ||
                   ( flci_a.Major == flci_b.Major &&
                     flci_a.Minor < flci_b.Minor ) );
      }

      public static bool operator >(
          FeatureLevelConstraintInformation_s flci_a,
          FeatureLevelConstraintInformation_s flci_b)
      {
          return ((flci_a.Major > flci_b.Major) ||
                  (flci_a.Major == flci_b.Major &&
                   flci_a.Minor > flci_b.Minor) );
      }

      public static bool operator <=(
          FeatureLevelConstraintInformation_s flci_a,
          FeatureLevelConstraintInformation_s flci_b)
      {
          // Built from < and ==, so <= always agrees with those two operators. The same holds for
          // >= below.
          return ((flci_a < flci_b) || (flci_a == flci_b));
      }

      public static bool operator >=(
          FeatureLevelConstraintInformation_s flci_a,
          FeatureLevelConstraintInformation_s flci_b)
      {
          return ((flci_a > flci_b) || (flci_a == flci_b));
      }
  };

  /*****************************************************
   * Management Software License Token Format.         *
   *                                                   *
   * Describes a management software license key        *
   * encapsulated in a license file.                   *
   *****************************************************/
  public enum ConstraintDescriptorType_e
  {
      ExpirationTime = 0,
      NumberOfTimes = 1,
      EntitlementType = 128,
      FeatureLevel = 129,
  }

  public struct ConstraintDescriptor_s
  {
    public UInt16 ConstraintDescriptorSize;
    /// <summary>
    /// Holds a ConstraintDescriptorType_e value as a byte. The enum codes 128 and 129 still fit,
    /// because byte is unsigned (0–255).
    /// </summary>
    public byte   ConstraintDescriptorType;
    public byte   ConstraintDescriptionSize;
    public string ConstraintDescriptionText;
    /// <summary>
    /// The run-time type of this object depends on ConstraintDescriptorType, so check that code
    /// before casting.
    /// </summary>
    public Object ConstraintInformation;
  }

  public enum FeatureDescriptorType_e
  {
      CloudBurst21 = 0x0000,
      IMMv2RemotePresence = 0x0001,
      MSMgmtIntegrations = 0x0002,
      IVPMgmtIntegrations = 0x0003,
  }

  public struct FeatureDescriptor_s
  {
    public UInt16 FeatureDescriptorSize;
    /// <summary>
    /// Holds a FeatureDescriptorType_e value widened to UInt16.
    /// </summary>
    public UInt16 FeatureDescriptorType;
    public UInt16 Reserved;
    public UInt16 FeatureDescriptionSize;
    public string FeatureDescriptionText;
    public Object FeatureInformation;
  }

  public struct LicenseFile_s
  {
    public UInt16 LicenseFileSize;
    public byte   LicenseFileType;
    public byte   LicenseDescriptionSize;
    public string LicenseDescriptionText;
    public UInt32 NumberOfSystems;
    /// <summary>
    /// The array length is not tied to NumberOfSystems, so whoever fills the struct must keep the
    /// two in step. The same applies to NumberOfConstraints and its list.
    /// </summary>
    public SystemDescriptor_s[] SystemDescriptorList;
    public FeatureDescriptor_s  FeatureDescriptor;
    public UInt32 NumberOfConstraints;
    public ConstraintDescriptor_s[] ConstraintDescriptorList;
  }

  /*****************************************************
   * Management Software License Token Format.         *
   *                                                   *
   * Describes a single management software license    *
   * key.                                              *
   *****************************************************/
  public struct LicenseKey_s
  {
    public UInt16 LicenseKeySize;
    public byte   LicenseKeyType;
    public byte   LicenseDescriptionSize;
    public string LicenseDescriptionText;
    /// <summary>
    /// A single key has exactly one system descriptor, unlike the file's list, and adds a
    /// ValidationDescriptor.
    /// </summary>
    public SystemDescriptor_s SystemDescriptor;
    public FeatureDescriptor_s FeatureDescriptor;
    public UInt32 NumberOfConstraints;
    public ConstraintDescriptor_s[] ConstraintDescriptorList;
    public ValidationDescriptor_s ValidationDescriptor;
  }

  public enum RSALevelCode_e
  {
    RSA_2048 = 0,
    RSA_3072 = 1,
  }

  public enum SHALevelCode_e
  {
    SHA_1 = 0,
    SHA_256 = 1,
    SHA_384 = 2,
    SHA_512 = 3,
  }

  // SHA-RSA Validation Format
  public struct SHA_RSAValidationInformation_s
  {
    /// <summary>
    /// SHALevel and RSALevel store SHALevelCode_e and RSALevelCode_e values as UInt16.
    /// </summary>
    public UInt16 SHALevel;
    public UInt16 RSALevel;
    public UInt32 KeyIdentifier;
    public Object RSASignature;
  }

  // System descriptor structure
  public struct SystemDescriptor_s
  {
    public UInt16 SystemDescriptorSize;
    public byte   Reserved;
    public byte   SystemDescriptionSize;
    public string SystemDescriptionText;
    public UInt32 NumberOfIdentifiers;
    public SystemIdentifier_s[] SystemIdentifierList;
  }

  // System Identifier Type Flags
  public enum SystemIdentifierType_e
  {
      MTandSN = 0x00,
      MACAddress = 0x01
  }

  // System Identifier structure
  public struct SystemIdentifier_s
  {
    public UInt16 IdentifierSize;
    public byte   Reserved;
    /// <summary>
    /// Holds a SystemIdentifierType_e code, which tells how to read IdentifierValue.
    /// </summary>
    public byte   IdentifierType;
    public string IdentifierValue;
  }

  public enum ValidationDescriptorType_e
  {
    SHA_RSASignature = 0x00,
  }

  public struct ValidationDescriptor_s
  {
    public UInt16 ValidationDescriptorSize;
    public byte   ValidationDescriptorType;
    public byte   ValidationDescriptionSize;
    public string ValidationDescriptionText;
    public Object ValidationInformation;
  }

  /// <summary>
  /// The constructor does nothing. The class only groups constants and nested types, so it never
  /// needs an instance.
  /// </summary>
  public LicFileDefs()
  {
  }

};
};
