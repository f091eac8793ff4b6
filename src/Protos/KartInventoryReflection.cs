/*
 * Builds the protobuf file descriptor for the kart inventory messages once and exposes it through
 * Descriptor. The static constructor decodes an embedded base64 descriptor and links it to the
 * Timestamp descriptor it depends on. It then binds three message classes, KartInventory,
 * KartInstance and KartPartInstance, to their parsers and property names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Protos {

  /// <summary>Holder for reflection information generated from kart_inventory.proto</summary>
  public static class KartInventoryReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, which the runtime runs before Descriptor is first
    /// read, so callers never see it unset.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static KartInventoryReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRrYXJ0X2ludmVudG9yeS5wcm90bxIGcHJvdG9zGh9nb29nbGUvcHJvdG9i",
            "dWYvdGltZXN0YW1wLnByb3RvIjQKDUthcnRJbnZlbnRvcnkSIwoFa2FydHMY",
            "ASADKAsyFC5wcm90b3MuS2FydEluc3RhbmNlIsQBCgxLYXJ0SW5zdGFuY2US",
            "CgoCaWQYASABKAkSKwoJY2hhcmFjdGVyGAIgASgLMhgucHJvdG9zLkthcnRQ",
            "YXJ0SW5zdGFuY2USKQoHY2hhc3NpcxgDIAEoCzIYLnByb3Rvcy5LYXJ0UGFy",
            "dEluc3RhbmNlEigKBmdsaWRlchgEIAEoCzIYLnByb3Rvcy5LYXJ0UGFydElu",
            "c3RhbmNlEiYKBHRpcmUYBSABKAsyGC5wcm90b3MuS2FydFBhcnRJbnN0YW5j",
            "ZSKXAQoQS2FydFBhcnRJbnN0YW5jZRIOCgZwYXJ0SWQYASABKAkSDAoEdHlw",
            "ZRgCIAEoCRIKCgJ4cBgDIAEoBRINCgVsZXZlbBgEIAEoBRIMCgRyYW5rGAUg",
            "ASgFEiwKCGNvb2xkb3duGAYgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVz",
            "dGFtcBIOCgZhbW91bnQYByABKAViBnByb3RvMw=="));
      // The type entries and each property-name array must follow the order of the messages and
      // fields in the encoded descriptor, because reflection pairs them by position. The trailing
      // nulls bind no oneofs, nested enums or nested types, and the leading null binds no
      // top-level enums.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Protos.KartInventory), global::Protos.KartInventory.Parser, new[]{ "Karts" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protos.KartInstance), global::Protos.KartInstance.Parser, new[]{ "Id", "Character", "Chassis", "Glider", "Tire" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protos.KartPartInstance), global::Protos.KartPartInstance.Parser, new[]{ "PartId", "Type", "Xp", "Level", "Rank", "Cooldown", "Amount" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
