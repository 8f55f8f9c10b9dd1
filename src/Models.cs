using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace rentazo
{
    /// <summary>
    /// Root of the stored records. Clone copies this record's properties into other (a shallow
    /// copy: ID lists stay shared, so media and children added to the stored record while a page
    /// edits its bound copy are kept when the copy is written back).
    /// </summary>
    public class Model
    {
        public void Clone(Model other)
        {
            foreach (var property in GetType().GetProperties())
            {
                if (property.CanWrite)
                    property.SetValue(other, property.GetValue(this));
            }
        }
    }

    /// <summary>
    /// Fields every journal entry has; IDs come from the managers' GetNewX (max ID + 1).
    /// </summary>
    public class Entry : Model
    {
        public int ID { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;
        public string Notes { get; set; } = "";
    }

    /// <summary>
    /// An entry that pictures and videos can be attached to (IDs of Media records).
    /// </summary>
    public class MediaEntry : Entry
    {
        public List<int> Media { get; set; } = new List<int>();
    }

    public class Technique : MediaEntry
    {
        public string Name { get; set; } = "";
    }

    public class Roll : MediaEntry
    {
        public string RolledWith { get; set; } = "";
        public List<int> RollSubmission { get; set; } = new List<int>();
    }

    public class RollSubmission : Entry
    {
        public string Submission { get; set; } = "";
        public string WhoSubmitted { get; set; } = "Self";
    }

    public class Belt : MediaEntry
    {
        public string Color { get; set; } = "";
        public string Stripe { get; set; } = "";
    }

    public class Seminar : MediaEntry
    {
        public string Subject { get; set; } = "";
    }

    public class Tournament : MediaEntry
    {
        public string Name { get; set; } = "";
        public string Result { get; set; } = "";
        public List<int> Match { get; set; } = new List<int>();
    }

    public class Match : Entry
    {
        public string Result { get; set; } = "";
    }

    public class Note : MediaEntry
    {
        public string Subject { get; set; } = "";
    }

    public class Team : MediaEntry
    {
        public string Name { get; set; } = "";
        public List<int> TeamMember { get; set; } = new List<int>();
    }

    public class TeamMember : MediaEntry
    {
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public List<int> Attendance { get; set; } = new List<int>();
        public List<int> BeltPromotion { get; set; } = new List<int>();
    }

    public class Attendance : Entry
    {
    }

    public class BeltPromotion : Entry
    {
    }

    public enum MediaType { Picture, Video }

    public class Media
    {
        public int ID { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;
        /// <summary>File name in the Personal folder.</summary>
        public string Source { get; set; } = "";
        public MediaType Type { get; set; }
        /// <summary>"m:ss" for videos.</summary>
        public string VideoDuration { get; set; } = "";
    }

    public class Settings : Model
    {
        public int MaxVideoLength { get; set; } = 30;
        public bool SaveMediaToLibrary { get; set; }
        /// <summary>0 keeps media for ever.</summary>
        public int MaxStorageWeeks { get; set; }
        /// <summary>Tile status intervals in weeks; 0 turns the status colour off.</summary>
        public int TechniqueStatusWeekInterval { get; set; } = 1;
        public int RollStatusWeekInterval { get; set; } = 1;
        public int BeltStatusWeekInterval { get; set; } = 26;
        public int TournamentStatusWeekInterval { get; set; } = 12;
        public int SeminarStatusWeekInterval { get; set; } = 12;
    }

    public struct SelectionData
    {
        public bool selectAll;
        public Media media;
        public ObservableCollection<MediaPageModel.ItemModel> listItems;
    }

    public enum Theme { Default, Dark }

    /// <summary>1 removes the ad banner; 0 and 2 keep it.</summary>
    public enum AdFreeStatusType { NotPurchased = 0, Purchased = 1, MayBePurchased = 2 }
}

namespace rentazo.DependencyServices
{
    public interface IAppVersionAndBuild
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}
