/*
 * Sets up one MessagingCenter subscription per entry type, so a "DeleteX" message from any Page
 * that carries the entry runs that type's manager delete. Each handler skips a null entry.
 * MessagingCenter calls every subscriber, so calling Subscribe for two different subscribers runs
 * each delete twice.
 */
using System;
using Xamarin.Forms;
using rentazo.DataManager;

namespace rentazo
{
    /// <summary>
    /// Deletes an entry through its manager when an edit page sends "DeleteX", wherever the page
    /// was opened from; pages do not delete on that message themselves.
    /// </summary>
    public static class DeleteMessages
    {
        public static void Subscribe(object subscriber)
        {
            On<Technique>(subscriber, "DeleteTechnique", TechniqueDataManager.DeleteTechnique);
            // DeleteRoll goes on to delete the roll's submissions, so a DeleteRoll message removes
            // those too.
            On<Roll>(subscriber, "DeleteRoll", RollDataManager.DeleteRoll);
            On<RollSubmission>(subscriber, "DeleteRollSubmission", RollSubmissionDataManager.DeleteRollSubmission);
            On<Belt>(subscriber, "DeleteBelt", BeltDataManager.DeleteListItem);
            On<Seminar>(subscriber, "DeleteSeminar", SeminarDataManager.DeleteSeminar);
            On<Tournament>(subscriber, "DeleteTournament", TournamentDataManager.DeleteTournament);
            On<Match>(subscriber, "DeleteMatch", MatchDataManager.DeleteListItem);
            On<Note>(subscriber, "DeleteNote", NoteDataManager.DeleteNote);
            On<Team>(subscriber, "DeleteTeam", TeamDataManager.DeleteListItem);
            On<TeamMember>(subscriber, "DeleteTeamMember", TeamMemberDataManager.DeleteListItem);
            On<Attendance>(subscriber, "DeleteAttendance", AttendanceDataManager.DeleteListItem);
            On<BeltPromotion>(subscriber, "DeleteBeltPromotion", BeltPromotionDataManager.DeleteListItem);
        }

        /// <summary>
        /// Page is the sender type, so only messages sent by a Page with a T argument reach delete.
        /// </summary>
        static void On<T>(object subscriber, string message, Action<T> delete) where T : class
        {
            MessagingCenter.Subscribe<Page, T>(subscriber, message, (sender, item) =>
            {
                if (item != null)
                    delete(item);
            });
        }
    }
}
