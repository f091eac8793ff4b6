/*
 * Protocol buffer message UploadGhostResponse with three string fields: code (1), ghostID (2) and
 * signedUrl (3). Fields are written only when non-empty, so an all-default message serializes to
 * zero bytes. Tags not recognized while parsing are kept in _unknownFields and written back out,
 * so data with no matching field still passes through. Parser creates instances that are filled by
 * MergeFrom(CodedInputStream), which does the field-by-field work.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace Protos {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class UploadGhostResponse : pb::IMessage<UploadGhostResponse>
  {
    private static readonly pb::MessageParser<UploadGhostResponse> _parser = new pb::MessageParser<UploadGhostResponse>(() => new UploadGhostResponse());
    /// <summary>
    /// Stays null until a parse or merge meets an unknown field, so every use below checks for null
    /// or goes through UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<UploadGhostResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return UploadGhostResponseReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UploadGhostResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UploadGhostResponse(UploadGhostResponse other) : this() {
      code_ = other.code_;
      ghostID_ = other.ghostID_;
      signedUrl_ = other.signedUrl_;
      // Strings are immutable, so they are shared as they are. Only the unknown-field set is
      // cloned, so the copy can be merged into independently.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UploadGhostResponse Clone() {
      return new UploadGhostResponse(this);
    }

    /// <summary>Field number for the "code" field.</summary>
    public const int CodeFieldNumber = 1;
    private string code_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Code {
      get { return code_; }
      set {
        // Null is rejected with ArgumentNullException; an empty string is the field's unset value.
        code_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ghostID" field.</summary>
    public const int GhostIDFieldNumber = 2;
    private string ghostID_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string GhostID {
      get { return ghostID_; }
      set {
        ghostID_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "signedUrl" field.</summary>
    public const int SignedUrlFieldNumber = 3;
    private string signedUrl_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SignedUrl {
      get { return signedUrl_; }
      set {
        signedUrl_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as UploadGhostResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UploadGhostResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Code != other.Code) return false;
      if (GhostID != other.GhostID) return false;
      if (SignedUrl != other.SignedUrl) return false;
      // Unknown fields count toward equality, so two messages with equal known fields can still
      // differ.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Empty strings are skipped, just as they are skipped on the wire. Because XOR is used,
      // swapping the same two values between fields gives the same hash.
      if (Code.Length != 0) hash ^= Code.GetHashCode();
      if (GhostID.Length != 0) hash ^= GhostID.GetHashCode();
      if (SignedUrl.Length != 0) hash ^= SignedUrl.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Code.Length != 0) {
        // Tag 10 is field 1 shifted left three bits, combined with wire type 2 for
        // length-delimited data: (1 << 3) | 2. Fields 2 and 3 give 18 and 26 the same way.
        output.WriteRawTag(10);
        output.WriteString(Code);
      }
      if (GhostID.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(GhostID);
      }
      if (SignedUrl.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(SignedUrl);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Code.Length != 0) {
        // Each field takes one byte for the tag plus the varint length prefix and the UTF-8 bytes,
        // so Code "ok" adds 1 + 1 + 2 = 4.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Code);
      }
      if (GhostID.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(GhostID);
      }
      if (SignedUrl.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SignedUrl);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UploadGhostResponse other) {
      if (other == null) {
        return;
      }
      // An empty field in other never clears a field that is already set, so merging cannot reset
      // a value to empty.
      if (other.Code.Length != 0) {
        Code = other.Code;
      }
      if (other.GhostID.Length != 0) {
        GhostID = other.GhostID;
      }
      if (other.SignedUrl.Length != 0) {
        SignedUrl = other.SignedUrl;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input. If a field appears twice, the last value read is
      // kept.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognized tags, including a known field number sent with a different wire type,
            // are stored rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Code = input.ReadString();
            break;
          }
          case 18: {
            GhostID = input.ReadString();
            break;
          }
          case 26: {
            SignedUrl = input.ReadString();
            break;
          }
        }
      }
    }

  }

}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
#endregion Designer generated code
