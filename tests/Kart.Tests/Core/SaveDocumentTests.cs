using System;
using System.IO;
using BRIBEVEL.Core;
using UnityEngine;
using Xunit;

namespace Kart.Tests.Core
{
    public class SaveDocumentTests
    {
        // A document stored in a SaveDocumentAsset reads back with the same values, repeated keys
        // (written as short references) included.
        [Fact]
        public void ReadsBackWhatItStores()
        {
            var when = new DateTime(2021, 3, 4, 5, 6, 7, 89, DateTimeKind.Utc);
            var lap = new SaveDocument();
            lap["Position"] = SaveUtils.SaveVector3(new Vector3(1.5f, -2f, 3.25f));
            lap["Time"] = SaveUtils.SaveTimeSpan(new TimeSpan(0, 0, 1, 23, 456));
            var document = new SaveDocument();
            document["Position"] = SaveUtils.SaveVector3(new Vector3(4f, 5f, 6f));
            document["Saved"] = SaveUtils.SaveDateTime(when);
            document["Kind"] = SaveUtils.SaveEnum(DateTimeKind.Local);
            document["Ghost"] = new SaveBool(true);
            document["Lap"] = lap;

            var asset = ScriptableObject.CreateInstance<SaveDocumentAsset>();
            asset.Document = document;
            var read = asset.Document;

            Assert.Equal(new Vector3(4f, 5f, 6f), SaveUtils.LoadVector3(read["Position"]));
            Assert.Equal(when, SaveUtils.LoadDateTime(read["Saved"]));
            Assert.Equal(DateTimeKind.Utc, SaveUtils.LoadDateTime(read["Saved"]).Kind);
            Assert.Equal(DateTimeKind.Local, SaveUtils.LoadEnum<DateTimeKind>(read["Kind"]));
            Assert.True((SaveBool)read["Ghost"]);
            var readLap = (SaveDocument)read["Lap"];
            Assert.Equal(new Vector3(1.5f, -2f, 3.25f), SaveUtils.LoadVector3(readLap["Position"]));
            Assert.Equal(new TimeSpan(0, 0, 1, 23, 456), SaveUtils.LoadTimeSpan(readLap["Time"]));
        }

        [Fact]
        public void RefusesDamagedBytes()
        {
            var document = new SaveDocument();
            document["Name"] = new SaveString("Speedy");
            var bytes = document.ToRawBytes();
            bytes[bytes.Length - 6] ^= 0x20;

            Assert.Throws<InvalidDataException>(() => SaveDocument.FromRawBytes(bytes));
        }
    }
}
