/*
 * Builds the descriptor for cup.proto once, in a static constructor, and exposes it to the message
 * classes, whose Descriptor properties index its MessageTypes. The serialized schema is decoded
 * from embedded base64 text and linked against five other file descriptors, which are initialised
 * first. The type list then binds each message to its class, its parser and its property names.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
namespace Protos {

  /// <summary>Holder for reflection information generated from cup.proto</summary>
  public static class CupReflection {

    #region Descriptor
    /// <summary>File descriptor for cup.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this getter first executes, so the field is
      // assigned by then.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static CupReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgljdXAucHJvdG8SBnByb3RvcxoRcmFjZV9yZXN1bHQucHJvdG8aEGN1cF9y",
            "ZXN1bHQucHJvdG8aEWthcnRfc3RhdHVzLnByb3RvGg9ib3RfcmFjZXIucHJv",
            "dG8aFWdob3N0X3dheXBvaW50cy5wcm90byJECgxTdGFydEN1cEFyZ3MSDQoF",
            "Y3VwSWQYASABKAkSFQoNc2VsZWN0ZWRLYXJ0cxgCIAMoCRIOCgZ0ZWFtQ0MY",
            "AyABKAUiWgoQU3RhcnRDdXBSZXNwb25zZRIMCgRjb2RlGAEgASgJEhgKA2N1",
            "cBgCIAEoCzILLnByb3Rvcy5DdXASHgoGZ2hvc3RzGAMgASgLMg4ucHJvdG9z",
            "Lkdob3N0cyL/AQoDQ3VwEg0KBWN1cElkGAEgASgJEg4KBmFjdGl2ZRgCIAEo",
            "CBISCgp0cmFja0luZGV4GAMgASgFEiUKCmN1cFJlc3VsdHMYBCADKAsyES5w",
            "cm90b3MuQ3VwUmVzdWx0EikKDHJhY2VzUmVzdWx0cxgGIAMoCzITLnByb3Rv",
            "cy5SYWNlUmVzdWx0cxInCgtrYXJ0c1N0YXR1cxgHIAMoCzISLnByb3Rvcy5L",
            "YXJ0U3RhdHVzEiMKCWJvdFJhY2VycxgIIAMoCzIQLnByb3Rvcy5Cb3RSYWNl",
            "chIlCghwcm9ncmVzcxgJIAEoCzITLnByb3Rvcy5DdXBQcm9ncmVzcyJACgtD",
            "dXBQcm9ncmVzcxINCgVzdGFycxgBIAEoBRIOCgZzdHJlYWsYAiABKAUSEgoK",
            "bXVsdGlwbGllchgDIAEoAmIGcHJvdG8z"));
      // Each dependency descriptor is read here, which runs that class's own static constructor
      // first. The order of the type entries fixes MessageTypes indices 0 to 3, and each name
      // array lists properties in field order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Protos.RaceResultReflection.Descriptor, global::Protos.CupResultReflection.Descriptor, global::Protos.KartStatusReflection.Descriptor, global::Protos.BotRacerReflection.Descriptor, global::Protos.GhostWaypointsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Protos.StartCupArgs), global::Protos.StartCupArgs.Parser, new[]{ "CupId", "SelectedKarts", "TeamCC" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protos.StartCupResponse), global::Protos.StartCupResponse.Parser, new[]{ "Code", "Cup", "Ghosts" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protos.Cup), global::Protos.Cup.Parser, new[]{ "CupId", "Active", "TrackIndex", "CupResults", "RacesResults", "KartsStatus", "BotRacers", "Progress" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Protos.CupProgress), global::Protos.CupProgress.Parser, new[]{ "Stars", "Streak", "Multiplier" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
