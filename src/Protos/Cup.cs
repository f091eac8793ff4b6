/*
 * Defines three protocol buffer message classes for starting a cup. StartCupArgs carries an id, a
 * list of kart strings and an integer. StartCupResponse returns a code string with an optional Cup
 * and an optional Ghosts message. Cup holds cup state: scalar fields, four repeated message lists
 * and an optional CupProgress. Each class follows one pattern: MergeFrom(CodedInputStream) reads
 * wire tags into fields, WriteTo and CalculateSize emit and measure the same fields in the same
 * order, and MergeFrom(other) combines two instances. Descriptors come from CupReflection by
 * index, so each class depends on that registration order.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Protos {

#region Messages
/// <summary>
/// Arguments for starting a cup
/// </summary>
public sealed class StartCupArgs : pb::IMessage<StartCupArgs> {
  /// <summary>
  /// Shared parser whose factory creates an empty instance for each parse; the Parser property
  /// exposes it for ParseFrom calls.
  /// </summary>
  private static readonly pb::MessageParser<StartCupArgs> _parser = new pb::MessageParser<StartCupArgs>(() => new StartCupArgs());
  /// <summary>
  /// Holds fields read from the wire that have no case in MergeFrom; it stays null until the first
  /// such field, and every null check below treats null as nothing to write, size or hash.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<StartCupArgs> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 must match the position of StartCupArgs in the type list that CupReflection
    // registers; reordering that list would give this class another message's descriptor.
    get { return global::Protos.CupReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>Field number for the "cupId" field.</summary>
  public const int CupIdFieldNumber = 1;
  /// <summary>
  /// Empty is the proto3 default and counts as unset, so an empty id is neither written, hashed nor
  /// merged.
  /// </summary>
  private string cupId_ = "";

  /// <summary>Field number for the "selectedKarts" field.</summary>
  public const int SelectedKartsFieldNumber = 2;
  /// <summary>
  /// Codec for the repeated string field. Tag 18 is field 2 shifted left three bits (16) plus wire
  /// type 2 for length-delimited data.
  /// </summary>
  private static readonly pb::FieldCodec<string> _repeated_selectedKarts_codec
      = pb::FieldCodec.ForString(18u);
  /// <summary>
  /// Readonly and exposed only through a getter, so callers fill it with Add rather than replacing
  /// the list; MergeFrom appends to it.
  /// </summary>
  private readonly pbc::RepeatedField<string> selectedKarts_ = new pbc::RepeatedField<string>();

  /// <summary>Field number for the "teamCC" field.</summary>
  public const int TeamCCFieldNumber = 3;
  /// <summary>
  /// Zero counts as unset: a TeamCC of 0 is never written, so a receiver cannot tell it from an
  /// absent value.
  /// </summary>
  private int teamCC_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public StartCupArgs() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public StartCupArgs(StartCupArgs other) : this() {
    cupId_ = other.cupId_;
    // The list is cloned so the copy and the source do not share one list that later Add calls
    // would change for both.
    selectedKarts_ = other.selectedKarts_.Clone();
    teamCC_ = other.teamCC_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public StartCupArgs Clone() {
    return new StartCupArgs(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CupId {
    get { return cupId_; }
    set {
      // CheckNotNull throws on null, so CupId never holds null and the Length checks below never
      // meet one.
      cupId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<string> SelectedKarts {
    get { return selectedKarts_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int TeamCC {
    get { return teamCC_; }
    set {
      teamCC_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as StartCupArgs);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(StartCupArgs other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (CupId != other.CupId) return false;
    // RepeatedField equality compares count and elements in order, so the same karts in a
    // different order count as unequal.
    if(!selectedKarts_.Equals(other.selectedKarts_)) return false;
    if (TeamCC != other.TeamCC) return false;
    // Unknown fields take part in equality, so messages with equal known fields but different
    // unrecognised data are unequal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only non-default fields, which keeps it consistent with Equals
    // treating a default value like an unset one.
    int hash = 1;
    if (CupId.Length != 0) hash ^= CupId.GetHashCode();
    hash ^= selectedKarts_.GetHashCode();
    if (TeamCC != 0) hash ^= TeamCC.GetHashCode();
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
    // Fields are written in field-number order and only when non-default. Tag 10 is field 1 (8)
    // plus wire type 2 for a length-prefixed string.
    if (CupId.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(CupId);
    }
    // Writes one tag-18 record per element; an empty list writes nothing.
    selectedKarts_.WriteTo(output, _repeated_selectedKarts_codec);
    if (TeamCC != 0) {
      // Tag 24 is field 3 (24) plus wire type 0, a varint.
      output.WriteRawTag(24);
      output.WriteInt32(TeamCC);
    }
    if (_unknownFields != null) {
      // Unknown fields go last, so fields this class does not recognise are passed on unchanged
      // when the message is re-serialised.
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Must mirror WriteTo exactly, because the size is used to lay out the output before writing;
    // any field added to one needs the same change in the other.
    int size = 0;
    if (CupId.Length != 0) {
      // One tag byte, since every field number here is below 16, plus the length prefix and the
      // UTF-8 bytes. For CupId "abc" that is 1 + 1 + 3 = 5.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(CupId);
    }
    size += selectedKarts_.CalculateSize(_repeated_selectedKarts_codec);
    if (TeamCC != 0) {
      // A TeamCC of 5 adds 1 + 1 = 2 bytes; a negative value takes the full ten-byte varint.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(TeamCC);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(StartCupArgs other) {
    // A null source is ignored rather than rejected.
    if (other == null) {
      return;
    }
    // Scalars are overwritten only when the source holds a non-default value, so a merge cannot
    // reset a field to empty or zero.
    if (other.CupId.Length != 0) {
      CupId = other.CupId;
    }
    // Repeated entries are appended, not replaced: merging ["a"] into ["a"] yields ["a", "a"].
    selectedKarts_.Add(other.selectedKarts_);
    if (other.TeamCC != 0) {
      TeamCC = other.TeamCC;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input or of the enclosing length-limited message, which
    // ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case, including a known field number sent with a different wire
            // type, is stored as an unknown field instead of failing the parse.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If tag 10 appears more than once, the last value wins.
            CupId = input.ReadString();
            break;
          }
          case 18: {
            // Each tag-18 record adds one string, so entries accumulate across repeated tags.
            selectedKarts_.AddEntriesFrom(input, _repeated_selectedKarts_codec);
            break;
          }
          case 24: {
            TeamCC = input.ReadInt32();
            break;
          }
        }
    }
  }

}

/// <summary>
/// Response when starting a cup
/// </summary>
public sealed class StartCupResponse : pb::IMessage<StartCupResponse> {
  private static readonly pb::MessageParser<StartCupResponse> _parser = new pb::MessageParser<StartCupResponse>(() => new StartCupResponse());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<StartCupResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 1 in CupReflection's registered type list.
    get { return global::Protos.CupReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>Field number for the "code" field.</summary>
  public const int CodeFieldNumber = 1;
  private string code_ = "";

  /// <summary>Field number for the "cup" field.</summary>
  public const int CupFieldNumber = 2;
  /// <summary>
  /// Sub-message fields are null when absent, unlike the string field, which defaults to empty.
  /// </summary>
  private global::Protos.Cup cup_;

  /// <summary>Field number for the "ghosts" field.</summary>
  public const int GhostsFieldNumber = 3;
  private global::Protos.Ghosts ghosts_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public StartCupResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public StartCupResponse(StartCupResponse other) : this() {
    code_ = other.code_;
    // Present sub-messages are cloned so the copy owns its own instances; null stays null.
    cup_ = other.cup_ != null ? other.cup_.Clone() : null;
    ghosts_ = other.ghosts_ != null ? other.ghosts_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public StartCupResponse Clone() {
    return new StartCupResponse(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Code {
    get { return code_; }
    set {
      code_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protos.Cup Cup {
    get { return cup_; }
    set {
      // There is no null check here: assigning null clears the sub-message, and WriteTo then skips
      // field 2.
      cup_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protos.Ghosts Ghosts {
    get { return ghosts_; }
    set {
      ghosts_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as StartCupResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(StartCupResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Code != other.Code) return false;
    // object.Equals accepts null on either side and otherwise defers to the sub-message's own
    // Equals.
    if (!object.Equals(Cup, other.Cup)) return false;
    if (!object.Equals(Ghosts, other.Ghosts)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (Code.Length != 0) hash ^= Code.GetHashCode();
    if (cup_ != null) hash ^= Cup.GetHashCode();
    if (ghosts_ != null) hash ^= Ghosts.GetHashCode();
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
      output.WriteRawTag(10);
      output.WriteString(Code);
    }
    if (cup_ != null) {
      // Tag 18 is field 2 with wire type 2; WriteMessage writes the sub-message's length before
      // its bytes.
      output.WriteRawTag(18);
      output.WriteMessage(Cup);
    }
    if (ghosts_ != null) {
      // Tag 26 is field 3 (24) plus wire type 2.
      output.WriteRawTag(26);
      output.WriteMessage(Ghosts);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Code.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Code);
    }
    if (cup_ != null) {
      // ComputeMessageSize counts the length prefix as well as the sub-message's own
      // CalculateSize.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Cup);
    }
    if (ghosts_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ghosts);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(StartCupResponse other) {
    if (other == null) {
      return;
    }
    if (other.Code.Length != 0) {
      Code = other.Code;
    }
    if (other.cup_ != null) {
      // An absent target is created first, so the source's fields are merged into an instance this
      // message owns rather than shared by reference.
      if (cup_ == null) {
        Cup = new global::Protos.Cup();
      }
      // The merge recurses, so fields set on both sides follow the sub-message's own merge rules
      // instead of being replaced as a whole.
      Cup.MergeFrom(other.Cup);
    }
    if (other.ghosts_ != null) {
      if (ghosts_ == null) {
        Ghosts = new global::Protos.Ghosts();
      }
      Ghosts.MergeFrom(other.Ghosts);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Code = input.ReadString();
            break;
          }
          case 18: {
            // A second tag-18 record merges into the existing Cup rather than replacing it, as
            // protobuf requires for split sub-messages.
            if (cup_ == null) {
              Cup = new global::Protos.Cup();
            }
            input.ReadMessage(Cup);
            break;
          }
          case 26: {
            if (ghosts_ == null) {
              Ghosts = new global::Protos.Ghosts();
            }
            input.ReadMessage(Ghosts);
            break;
          }
        }
    }
  }

}

/// <summary>
/// Cup state
/// </summary>
public sealed class Cup : pb::IMessage<Cup> {
  private static readonly pb::MessageParser<Cup> _parser = new pb::MessageParser<Cup>(() => new Cup());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<Cup> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2 in CupReflection's registered type list.
    get { return global::Protos.CupReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>Field number for the "cupId" field.</summary>
  public const int CupIdFieldNumber = 1;
  private string cupId_ = "";

  /// <summary>Field number for the "active" field.</summary>
  public const int ActiveFieldNumber = 2;
  /// <summary>
  /// False is the default and is never written, so an inactive cup adds no bytes for this field.
  /// </summary>
  private bool active_;

  /// <summary>Field number for the "trackIndex" field.</summary>
  public const int TrackIndexFieldNumber = 3;
  private int trackIndex_;

  /// <summary>Field number for the "cupResults" field.</summary>
  public const int CupResultsFieldNumber = 4;
  /// <summary>
  /// Tag 34 is field 4 (32) plus wire type 2.
  /// </summary>
  private static readonly pb::FieldCodec<global::Protos.CupResult> _repeated_cupResults_codec
      = pb::FieldCodec.ForMessage(34, global::Protos.CupResult.Parser);
  private readonly pbc::RepeatedField<global::Protos.CupResult> cupResults_ = new pbc::RepeatedField<global::Protos.CupResult>();

  /// <summary>Field number for the "racesResults" field.</summary>
  public const int RacesResultsFieldNumber = 6;
  /// <summary>
  /// Tag 50 is field 6 (48) plus wire type 2.
  /// </summary>
  private static readonly pb::FieldCodec<global::Protos.RaceResults> _repeated_racesResults_codec
      = pb::FieldCodec.ForMessage(50, global::Protos.RaceResults.Parser);
  private readonly pbc::RepeatedField<global::Protos.RaceResults> racesResults_ = new pbc::RepeatedField<global::Protos.RaceResults>();

  /// <summary>Field number for the "kartsStatus" field.</summary>
  public const int KartsStatusFieldNumber = 7;
  /// <summary>
  /// Tag 58 is field 7 (56) plus wire type 2.
  /// </summary>
  private static readonly pb::FieldCodec<global::Protos.KartStatus> _repeated_kartsStatus_codec
      = pb::FieldCodec.ForMessage(58, global::Protos.KartStatus.Parser);
  private readonly pbc::RepeatedField<global::Protos.KartStatus> kartsStatus_ = new pbc::RepeatedField<global::Protos.KartStatus>();

  /// <summary>Field number for the "botRacers" field.</summary>
  public const int BotRacersFieldNumber = 8;
  /// <summary>
  /// Tag 66 is field 8 (64) plus wire type 2.
  /// </summary>
  private static readonly pb::FieldCodec<global::Protos.BotRacer> _repeated_botRacers_codec
      = pb::FieldCodec.ForMessage(66, global::Protos.BotRacer.Parser);
  private readonly pbc::RepeatedField<global::Protos.BotRacer> botRacers_ = new pbc::RepeatedField<global::Protos.BotRacer>();

  /// <summary>Field number for the "progress" field.</summary>
  public const int ProgressFieldNumber = 9;
  /// <summary>
  /// Optional: it stays null until set or read, and WriteTo, CalculateSize, Equals and GetHashCode
  /// all check it.
  /// </summary>
  private global::Protos.CupProgress progress_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Cup() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Cup(Cup other) : this() {
    cupId_ = other.cupId_;
    active_ = other.active_;
    trackIndex_ = other.trackIndex_;
    // Each list is cloned so the copy can be changed without touching the source.
    cupResults_ = other.cupResults_.Clone();
    racesResults_ = other.racesResults_.Clone();
    kartsStatus_ = other.kartsStatus_.Clone();
    botRacers_ = other.botRacers_.Clone();
    progress_ = other.progress_ != null ? other.progress_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Cup Clone() {
    return new Cup(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CupId {
    get { return cupId_; }
    set {
      cupId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Active {
    get { return active_; }
    set {
      active_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int TrackIndex {
    get { return trackIndex_; }
    set {
      trackIndex_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Protos.CupResult> CupResults {
    get { return cupResults_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Protos.RaceResults> RacesResults {
    get { return racesResults_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Protos.KartStatus> KartsStatus {
    get { return kartsStatus_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Protos.BotRacer> BotRacers {
    get { return botRacers_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Protos.CupProgress Progress {
    get { return progress_; }
    set {
      progress_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as Cup);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(Cup other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (CupId != other.CupId) return false;
    if (Active != other.Active) return false;
    if (TrackIndex != other.TrackIndex) return false;
    if(!cupResults_.Equals(other.cupResults_)) return false;
    if(!racesResults_.Equals(other.racesResults_)) return false;
    if(!kartsStatus_.Equals(other.kartsStatus_)) return false;
    if(!botRacers_.Equals(other.botRacers_)) return false;
    // Progress is compared as a whole message; two nulls are equal.
    if (!object.Equals(Progress, other.Progress)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (CupId.Length != 0) hash ^= CupId.GetHashCode();
    if (Active != false) hash ^= Active.GetHashCode();
    if (TrackIndex != 0) hash ^= TrackIndex.GetHashCode();
    hash ^= cupResults_.GetHashCode();
    hash ^= racesResults_.GetHashCode();
    hash ^= kartsStatus_.GetHashCode();
    hash ^= botRacers_.GetHashCode();
    if (progress_ != null) hash ^= Progress.GetHashCode();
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
    if (CupId.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(CupId);
    }
    // Tag 16 is field 2 with wire type 0; only true is ever written.
    if (Active != false) {
      output.WriteRawTag(16);
      output.WriteBool(Active);
    }
    if (TrackIndex != 0) {
      output.WriteRawTag(24);
      output.WriteInt32(TrackIndex);
    }
    // Lists are written in field order 4, 6, 7, 8, each element as its own tagged, length-prefixed
    // record.
    cupResults_.WriteTo(output, _repeated_cupResults_codec);
    racesResults_.WriteTo(output, _repeated_racesResults_codec);
    kartsStatus_.WriteTo(output, _repeated_kartsStatus_codec);
    botRacers_.WriteTo(output, _repeated_botRacers_codec);
    if (progress_ != null) {
      // Tag 74 is field 9 (72) plus wire type 2.
      output.WriteRawTag(74);
      output.WriteMessage(Progress);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (CupId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(CupId);
    }
    if (Active != false) {
      // One tag byte plus one value byte, because true encodes as the single varint byte 1.
      size += 1 + 1;
    }
    if (TrackIndex != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(TrackIndex);
    }
    // For each element, the codec adds the tag, the length prefix and the message size.
    size += cupResults_.CalculateSize(_repeated_cupResults_codec);
    size += racesResults_.CalculateSize(_repeated_racesResults_codec);
    size += kartsStatus_.CalculateSize(_repeated_kartsStatus_codec);
    size += botRacers_.CalculateSize(_repeated_botRacers_codec);
    if (progress_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Progress);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(Cup other) {
    if (other == null) {
      return;
    }
    if (other.CupId.Length != 0) {
      CupId = other.CupId;
    }
    // Because false counts as unset, a merge can turn a cup active but never back to inactive.
    if (other.Active != false) {
      Active = other.Active;
    }
    if (other.TrackIndex != 0) {
      TrackIndex = other.TrackIndex;
    }
    // All four lists are appended to, so merging the same cup twice duplicates its results,
    // statuses and bot racers.
    cupResults_.Add(other.cupResults_);
    racesResults_.Add(other.racesResults_);
    kartsStatus_.Add(other.kartsStatus_);
    botRacers_.Add(other.botRacers_);
    if (other.progress_ != null) {
      if (progress_ == null) {
        Progress = new global::Protos.CupProgress();
      }
      Progress.MergeFrom(other.Progress);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            CupId = input.ReadString();
            break;
          }
          case 16: {
            // ReadBool reads a varint, and any non-zero value reads as true.
            Active = input.ReadBool();
            break;
          }
          case 24: {
            TrackIndex = input.ReadInt32();
            break;
          }
          case 34: {
            // Each tag-34 record parses one CupResult with the codec's parser and appends it.
            cupResults_.AddEntriesFrom(input, _repeated_cupResults_codec);
            break;
          }
          case 50: {
            racesResults_.AddEntriesFrom(input, _repeated_racesResults_codec);
            break;
          }
          case 58: {
            kartsStatus_.AddEntriesFrom(input, _repeated_kartsStatus_codec);
            break;
          }
          case 66: {
            botRacers_.AddEntriesFrom(input, _repeated_botRacers_codec);
            break;
          }
          case 74: {
            // Progress is created on first need; later tag-74 records merge into the same
            // instance.
            if (progress_ == null) {
              Progress = new global::Protos.CupProgress();
            }
            input.ReadMessage(Progress);
            break;
          }
        }
    }
  }

}

#endregion
}

#endregion Designer generated code
