/*
 * Represents an inventory protobuf message holding seven optional sub-messages (stash, level-up,
 * rank-up, kart, gacha, consumable and reward stash), each stored in a field that is null when
 * absent. WriteTo emits each present field in field-number order with a one-byte tag.
 * CalculateSize must count exactly the same bytes, so that the length prefix written by an
 * enclosing message is correct. Parsing goes through the shared Parser, which builds an empty
 * instance and fills it with MergeFrom(CodedInputStream); tags not recognized here are kept in
 * _unknownFields so they survive a read and a rewrite. Clone and the copy constructor make deep
 * copies, while MergeFrom(Inventory) folds another instance's present fields into this one.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Protos {

  #region Messages

  public sealed class Inventory : pb::IMessage<Inventory> {
    /// <summary>
    /// Each parse starts from a fresh, empty Inventory built by this lambda, and enclosing messages
    /// use the same parser.
    /// </summary>
    private static readonly pb::MessageParser<Inventory> _parser = new pb::MessageParser<Inventory>(() => new Inventory());
    /// <summary>
    /// Holds input fields whose tags this class does not recognize; it stays null until one is
    /// seen, which is why every use checks it for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Inventory> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 means this is the second message type declared in the inventory response file's
      // descriptor, so reordering the messages there would make this point at the wrong type.
      get { return global::Protos.InventoryResponseReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Inventory() {
    }

    /// <summary>
    /// Each sub-message is cloned rather than shared, so changing the copy never changes the
    /// source; absent (null) fields stay null in the copy.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Inventory(Inventory other) : this() {
      stash_ = other.stash_ != null ? other.stash_.Clone() : null;
      levelUp_ = other.levelUp_ != null ? other.levelUp_.Clone() : null;
      rankUp_ = other.rankUp_ != null ? other.rankUp_.Clone() : null;
      kart_ = other.kart_ != null ? other.kart_.Clone() : null;
      gacha_ = other.gacha_ != null ? other.gacha_.Clone() : null;
      consumable_ = other.consumable_ != null ? other.consumable_.Clone() : null;
      rewardStash_ = other.rewardStash_ != null ? other.rewardStash_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Inventory Clone() {
      return new Inventory(this);
    }

    /// <summary>Field number for the "stash" field.</summary>
    public const int StashFieldNumber = 1;
    private global::Protos.Stash stash_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protos.Stash Stash {
      get { return stash_; }
      // There is no null check: assigning null marks the field absent, so WriteTo, CalculateSize
      // and GetHashCode skip it; the other setters behave the same way.
      set {
        stash_ = value;
      }
    }

    /// <summary>Field number for the "levelUp" field.</summary>
    public const int LevelUpFieldNumber = 2;
    private global::Protos.LevelUpInventory levelUp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protos.LevelUpInventory LevelUp {
      get { return levelUp_; }
      set {
        levelUp_ = value;
      }
    }

    /// <summary>Field number for the "rankUp" field.</summary>
    public const int RankUpFieldNumber = 3;
    private global::Protos.RankUpInventory rankUp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protos.RankUpInventory RankUp {
      get { return rankUp_; }
      set {
        rankUp_ = value;
      }
    }

    /// <summary>Field number for the "kart" field.</summary>
    public const int KartFieldNumber = 4;
    private global::Protos.KartInventory kart_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protos.KartInventory Kart {
      get { return kart_; }
      set {
        kart_ = value;
      }
    }

    /// <summary>Field number for the "gacha" field.</summary>
    public const int GachaFieldNumber = 5;
    private global::Protos.GachaInventory gacha_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protos.GachaInventory Gacha {
      get { return gacha_; }
      set {
        gacha_ = value;
      }
    }

    /// <summary>Field number for the "consumable" field.</summary>
    public const int ConsumableFieldNumber = 6;
    private global::Protos.ConsumableInventory consumable_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protos.ConsumableInventory Consumable {
      get { return consumable_; }
      set {
        consumable_ = value;
      }
    }

    /// <summary>Field number for the "rewardStash" field.</summary>
    public const int RewardStashFieldNumber = 7;
    private global::Protos.RewardStash rewardStash_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Protos.RewardStash RewardStash {
      get { return rewardStash_; }
      set {
        rewardStash_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as Inventory);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Inventory other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and null against non-null as unequal, so an absent
      // field only matches another absent field; otherwise the sub-message's own Equals decides.
      if (!object.Equals(Stash, other.Stash)) return false;
      if (!object.Equals(LevelUp, other.LevelUp)) return false;
      if (!object.Equals(RankUp, other.RankUp)) return false;
      if (!object.Equals(Kart, other.Kart)) return false;
      if (!object.Equals(Gacha, other.Gacha)) return false;
      if (!object.Equals(Consumable, other.Consumable)) return false;
      if (!object.Equals(RewardStash, other.RewardStash)) return false;
      // Unknown fields are compared too, so two messages that differ only in unrecognized data are
      // not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each present field; absent fields add nothing, which
      // keeps the hash consistent with Equals.
      int hash = 1;
      if (stash_ != null) hash ^= Stash.GetHashCode();
      if (levelUp_ != null) hash ^= LevelUp.GetHashCode();
      if (rankUp_ != null) hash ^= RankUp.GetHashCode();
      if (kart_ != null) hash ^= Kart.GetHashCode();
      if (gacha_ != null) hash ^= Gacha.GetHashCode();
      if (consumable_ != null) hash ^= Consumable.GetHashCode();
      if (rewardStash_ != null) hash ^= RewardStash.GetHashCode();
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
      if (stash_ != null) {
        // Tag 10 is field number 1 shifted left three bits plus wire type 2 (length-delimited):
        // 1*8+2 = 10. The later tags follow the same rule, for example field 7 gives 7*8+2 = 58.
        output.WriteRawTag(10);
        // WriteMessage writes the sub-message's length as a varint before its bytes, which is what
        // lets a reader find where it ends.
        output.WriteMessage(Stash);
      }
      if (levelUp_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(LevelUp);
      }
      if (rankUp_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(RankUp);
      }
      if (kart_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Kart);
      }
      if (gacha_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Gacha);
      }
      if (consumable_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Consumable);
      }
      if (rewardStash_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(RewardStash);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after all known fields, so they round-trip even though this
        // class cannot interpret them.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Each present field costs one tag byte, because every tag here is below 128 and fits in a
      // single varint byte, plus ComputeMessageSize, which already includes the length prefix. For
      // example, a sub-message whose own size is 5 adds 1 + 1 + 5 = 7 bytes.
      int size = 0;
      if (stash_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Stash);
      }
      if (levelUp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LevelUp);
      }
      if (rankUp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RankUp);
      }
      if (kart_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Kart);
      }
      if (gacha_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Gacha);
      }
      if (consumable_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Consumable);
      }
      if (rewardStash_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RewardStash);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Inventory other) {
      // A null source is ignored rather than treated as an error.
      if (other == null) {
        return;
      }
      if (other.stash_ != null) {
        // If this side already has the sub-message, it is merged into rather than replaced, so
        // fields set only on this side survive; a missing one is first created empty. Fields
        // absent in other leave this instance unchanged.
        if (stash_ == null) {
          stash_ = new global::Protos.Stash();
        }
        Stash.MergeFrom(other.Stash);
      }
      if (other.levelUp_ != null) {
        if (levelUp_ == null) {
          levelUp_ = new global::Protos.LevelUpInventory();
        }
        LevelUp.MergeFrom(other.LevelUp);
      }
      if (other.rankUp_ != null) {
        if (rankUp_ == null) {
          rankUp_ = new global::Protos.RankUpInventory();
        }
        RankUp.MergeFrom(other.RankUp);
      }
      if (other.kart_ != null) {
        if (kart_ == null) {
          kart_ = new global::Protos.KartInventory();
        }
        Kart.MergeFrom(other.Kart);
      }
      if (other.gacha_ != null) {
        if (gacha_ == null) {
          gacha_ = new global::Protos.GachaInventory();
        }
        Gacha.MergeFrom(other.Gacha);
      }
      if (other.consumable_ != null) {
        if (consumable_ == null) {
          consumable_ = new global::Protos.ConsumableInventory();
        }
        Consumable.MergeFrom(other.Consumable);
      }
      if (other.rewardStash_ != null) {
        if (rewardStash_ == null) {
          rewardStash_ = new global::Protos.RewardStash();
        }
        RewardStash.MergeFrom(other.RewardStash);
      }
      // UnknownFieldSet.MergeFrom returns the combined set instead of changing it in place, which
      // is why the result is assigned back.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop; each pass consumes exactly one
      // field.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below is stored as an unknown field instead of causing a failure,
            // including a known field number that arrives with a different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // When the same field appears more than once in the input, the later occurrence merges
            // into the instance built by the earlier one, as protobuf requires for embedded
            // messages.
            if (stash_ == null) {
              stash_ = new global::Protos.Stash();
            }
            // ReadMessage reads the length prefix and limits parsing of the sub-message to that
            // many bytes.
            input.ReadMessage(stash_);
            break;
          }
          case 18: {
            if (levelUp_ == null) {
              levelUp_ = new global::Protos.LevelUpInventory();
            }
            input.ReadMessage(levelUp_);
            break;
          }
          case 26: {
            if (rankUp_ == null) {
              rankUp_ = new global::Protos.RankUpInventory();
            }
            input.ReadMessage(rankUp_);
            break;
          }
          case 34: {
            if (kart_ == null) {
              kart_ = new global::Protos.KartInventory();
            }
            input.ReadMessage(kart_);
            break;
          }
          case 42: {
            if (gacha_ == null) {
              gacha_ = new global::Protos.GachaInventory();
            }
            input.ReadMessage(gacha_);
            break;
          }
          case 50: {
            if (consumable_ == null) {
              consumable_ = new global::Protos.ConsumableInventory();
            }
            input.ReadMessage(consumable_);
            break;
          }
          case 58: {
            if (rewardStash_ == null) {
              rewardStash_ = new global::Protos.RewardStash();
            }
            input.ReadMessage(rewardStash_);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
