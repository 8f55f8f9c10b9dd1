/*
 * Keeps the app's data in step with a per-user folder in an Amazon S3 bucket. Each named JSON data
 * file is serialized from its data manager, encrypted with a fresh salt, and uploaded. On download
 * the file is decrypted and loaded back into its manager, and listeners are told through
 * MessagingCenter. Media files travel separately as raw bytes. Two name lists cache which media
 * are known online and offline, so repeat transfers are skipped. Shared static counters drive the
 * sync indicator and gate uploads until enough downloads have finished.
 */
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace rentazo
{
    /// <summary>
    /// Every member is static, so the counters and name lists are shared by all callers for the
    /// life of the process. No lock guards them except the upload semaphore.
    /// </summary>
    public static class SyncManager
    {
        /// <summary>
        /// Goes up by one for each data file DownloadData starts and back down for login files,
        /// missing .dat files and failed reads. DownloadsCompleted compares it with 14.
        /// </summary>
        private static int downloadCompleteCounter = 0;
        /// <summary>
        /// Counts transfers in flight. Every increment is sent as SetSyncIndicator true, and each
        /// matching decrement sends false only once the count falls back to zero.
        /// </summary>
        private static int activeSyncCounter = 0;
        /// <summary>
        /// Only ever grows. It is appended to temporary upload file names so that two uploads of
        /// the same data file write to different local paths.
        /// </summary>
        private static int jsonUploadCounter = 0;
        /// <summary>
        /// Media names known to be on the server. UploadMediaFile checks it before asking S3, so a
        /// name listed here is never uploaded again until DeleteMediaFile or ClearOfflineFiles
        /// removes it.
        /// </summary>
        private static List<string> m_OnlineFiles = new List<string> { };
        /// <summary>
        /// Media names known to exist in the personal folder. DownloadMediaFile skips any name
        /// listed here.
        /// </summary>
        private static List<string> m_OfflineFiles = new List<string> { };
        private static readonly System.Threading.SemaphoreSlim uploadLock = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Call before a fresh round of downloads. Both counters return to zero, so uploads of the
        /// known data files are held back again until the downloads count back up to 14.
        /// </summary>
        public static void ResetDownloadsCompleted()
        {
            downloadCompleteCounter = 0;
            activeSyncCounter = 0;
        }

        /// <summary>
        /// True once at least 14 data-file downloads have been counted. UploadData uses it to avoid
        /// sending local data to the server before the server copy has been loaded.
        /// </summary>
        public static bool DownloadsCompleted()
        {
            return downloadCompleteCounter >= 14;
        }

        /// <summary>
        /// Ignores duplicates, so each name appears at most once and one Remove is enough to drop
        /// it.
        /// </summary>
        private static void AddOnlineFile(string fileName)
        {
            if (!m_OnlineFiles.Contains(fileName))
            {
                m_OnlineFiles.Add(fileName);
            }
        }

        private static void AddOfflineFile(string fileName)
        {
            if (!m_OfflineFiles.Contains(fileName))
            {
                m_OfflineFiles.Add(fileName);
            }
        }

        /// <summary>
        /// Fills the offline list from every file already in the personal folder. This stops
        /// DownloadMediaFile fetching what is on disk. Any path whose text contains "logintoken" is
        /// left out.
        /// </summary>
        public static void AddOffLineFiles()
        {
            string[] files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            foreach (var file in files)
            {
                if (!file.Contains("logintoken"))
                {
                    AddOfflineFile(Path.GetFileName(file));
                }
            }
        }

        /// <summary>
        /// A name not in the list is simply ignored.
        /// </summary>
        public static void DeleteOfflineFile(string fileName)
        {
            if (m_OfflineFiles.Contains(fileName))
            {
                m_OfflineFiles.Remove(fileName);
            }
        }

        /// <summary>
        /// Empties both caches. The next media transfer then has to ask the server again.
        /// </summary>
        public static void ClearOfflineFiles()
        {
            m_OnlineFiles.Clear();
            m_OfflineFiles.Clear();
        }

        /// <summary>
        /// Serializes the named data set itself. For the known file names the json argument is
        /// overwritten, and only an unknown name uploads the caller's json. The result goes through
        /// a salted, encrypted temporary file and then to the user folder on S3.
        /// </summary>
        public static async Task UploadData(string fileName, string json = "")
        {
            // The pre-increment makes the value at least 1 here, so this always turns the
            // indicator on.
            MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (++activeSyncCounter) > 0);

            // Stays true only for the known data files. Those are the ones held back while
            // downloads are incomplete.
            var proceed = true;

            // Serialize data and write to file
            switch (fileName)
            {
                case "settings.json":
                    json = JsonHelper.Serialize(SettingsDataManager.GetSettings());
                    break;
                case "techniques.json":
                    json = JsonHelper.Serialize(TechniqueDataManager.Techniques);
                    break;
                case "rolls.json":
                    json = JsonHelper.Serialize(RollDataManager.Rolls);
                    break;
                case "rollsubmissions.json":
                    json = JsonHelper.Serialize(RollSubmissionDataManager.RollSubmissions);
                    break;
                case "belts.json":
                    json = JsonHelper.Serialize(DataManager.BeltDataManager.ListItems);
                    break;
                case "seminars.json":
                    json = JsonHelper.Serialize(SeminarDataManager.Seminars);
                    break;
                case "tournaments.json":
                    json = JsonHelper.Serialize(TournamentDataManager.Tournaments);
                    break;
                case "matches.json":
                    json = JsonHelper.Serialize(DataManager.MatchDataManager.ListItems);
                    break;
                case "notes.json":
                    json = JsonHelper.Serialize(NoteDataManager.Notes);
                    break;
                case "teams.json":
                    json = JsonHelper.Serialize(DataManager.TeamDataManager.ListItems);
                    break;
                case "teammembers.json":
                    json = JsonHelper.Serialize(DataManager.TeamMemberDataManager.ListItems);
                    break;
                case "attendances.json":
                    json = JsonHelper.Serialize(DataManager.AttendanceDataManager.ListItems);
                    break;
                case "beltpromotions.json":
                    json = JsonHelper.Serialize(DataManager.BeltPromotionDataManager.ListItems);
                    break;
                // Each media file is pushed before the downloads check further down. So media can
                // reach the server even when the JSON list itself is then held back.
                case "medias.json":
                    json = JsonHelper.Serialize(MediaDataManager.Medias);
                    foreach (Media media in MediaDataManager.Medias)
                    {
                        await UploadMediaFile(media.Source);
                    }
                    break;
                default:
                    // An unknown name, such as a login record, is not serialized here and skips
                    // the downloads check. It is always written and uploaded with the json that
                    // was passed in.
                    proceed = false;
                    break;
            }

            // Known data files are not uploaded until DownloadsCompleted is true, so an empty
            // local list cannot overwrite server data that has not been read yet. The indicator
            // count is still released before returning.
            if (proceed && !DownloadsCompleted())
            {
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
                return;
            }

            // The counter suffix keeps concurrent uploads apart on disk. For example, the third
            // upload of notes.json writes notes.json3 locally, while the S3 key stays notes.json.
            var localDataFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName + ++jsonUploadCounter);

            using (var fs = File.Open(localDataFilePath, FileMode.Create, FileAccess.Write))
            {
                using (var bw = new BinaryWriter(fs))
                {
                    // The file layout is 16 salt bytes followed by the AES output. DownloadData
                    // reads it back in exactly that order and size.
                    var salt = Crypto.CreateSalt(16);
                    bw.Write(salt);
                    var encryptedBytes = Crypto.EncryptAes(json, "ENCRYPTION_PASSWORD_PLACEHOLDER", salt);
                    bw.Write(encryptedBytes);
                }
            }

            var s3Client = S3Utils.S3Client;

            // One upload at a time, in the order they were asked for, so an older copy of a file
            // cannot reach the server after a newer one.
            await uploadLock.WaitAsync();
            try
            {
                // Failures are swallowed, so a failed upload leaves the server copy as it was. The
                // temporary file is still deleted and the indicator released below.
                await s3Client.PutObjectAsync(new PutObjectRequest()
                {
                    BucketName = "mybjjnotes".ToLowerInvariant(), //needed to make request successful
                    FilePath = localDataFilePath,
                    Key = Path.Combine(Constants.USER_FOLDER, fileName)
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Released in finally, so a thrown upload cannot block every later upload.
                uploadLock.Release();
            }

            // Runs whether or not the upload succeeded, so temporary files do not build up in the
            // personal folder.
            File.Delete(localDataFilePath);

            MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
        }

        /// <summary>
        /// Fetches a file from the user folder, decrypts it, and loads it into the matching data
        /// manager. Known data files count toward DownloadsCompleted. Login files (an email name,
        /// or a name ending in .dat) fill LoginManager instead.
        /// </summary>
        public static async Task DownloadData(string fileName)
        {
            var s3Client = S3Utils.S3Client;
            // A data file counts toward DownloadsCompleted once it is read; a failure before that
            // takes its count back, so local data never replaces what could not be read.
            var read = false;

            try
            {
                // Counted before any network call. The catch blocks and the special cases further
                // down take the count back where the file should not count.
                downloadCompleteCounter++;

                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (++activeSyncCounter) > 0);

                // A data file that is absent from the server still counts as downloaded, because
                // nothing remote could be overwritten by a later upload.
                var fileOnServer = await S3Utils.FileExist(fileName);

                if (fileOnServer)
                {
                    GetObjectResponse response = await s3Client.GetObjectAsync(new GetObjectRequest
                    {
                        BucketName = "mybjjnotes".ToLowerInvariant(), //needed to make request successful
                        Key = Path.Combine(Constants.USER_FOLDER, fileName)
                    });

                    if (response.Key != Path.Combine(Constants.USER_FOLDER, fileName))
                    {
                        return;
                    }

                    //Actually decode the settings
                    using (var binaryReader = new BinaryReader(response.ResponseStream))
                    {
                        // Reads back the 16-byte salt that UploadData wrote first. The remaining
                        // length, total minus 16, is the ciphertext.
                        byte[] salt = binaryReader.ReadBytes(16);

                        var json = Crypto.DecryptAes(binaryReader.ReadBytes((int)binaryReader.BaseStream.Length - 16), "ENCRYPTION_PASSWORD_PLACEHOLDER", salt);
                        // Turns a null property value into an empty string before deserializing.
                        // For example, {"a":null,"b":1} becomes {"a":"","b":1}. Only a null that
                        // directly follows a quoted name and comes before a comma or closing brace
                        // is changed, so nulls inside arrays, or with spaces around the colon, are
                        // left alone.
                        json = System.Text.RegularExpressions.Regex.Replace(json, "(?<=[{,]\"[^\"]*\"):null(?=[,}])", ":\"\"");

                        switch (fileName)
                        {
                            case "settings.json":
                                var settings = JsonHelper.Deserialize<Settings>(json);
                                if (settings == null) // if life has spat the dummy at the file, yeah riiight most likely user tampered with the file, fresh startttttttt over!!!!
                                {
                                    settings = new Settings();
                                }
                                SettingsDataManager.UpdateSettings(settings, false); // False because no need to update the server with settings as it already has them.
                                break;
                            case "techniques.json":
                                // Each case below replaces the whole in-memory list with the
                                // server copy. It then sends an Update message with a null item,
                                // so listeners reload everything rather than a single entry.
                                TechniqueDataManager.Techniques = JsonHelper.Deserialize<List<Technique>>(json);
                                MessagingCenter.Send<Page, Technique>(Application.Current.MainPage, "UpdateTechnique", null);
                                break;
                            case "rolls.json":
                                RollDataManager.Rolls = JsonHelper.Deserialize<List<Roll>>(json);
                                MessagingCenter.Send<Page, Roll>(Application.Current.MainPage, "UpdateRoll", null);
                                break;
                            case "rollsubmissions.json":
                                RollSubmissionDataManager.RollSubmissions = JsonHelper.Deserialize<List<RollSubmission>>(json);
                                MessagingCenter.Send<Page, RollSubmission>(Application.Current.MainPage, "UpdateRollSubmission", null);
                                break;
                            case "belts.json":
                                DataManager.BeltDataManager.ListItems = JsonHelper.Deserialize<List<Belt>>(json);
                                MessagingCenter.Send<Page, Belt>(Application.Current.MainPage, "UpdateBelt", null);
                                break;
                            case "seminars.json":
                                SeminarDataManager.Seminars = JsonHelper.Deserialize<List<Seminar>>(json);
                                MessagingCenter.Send<Page, Seminar>(Application.Current.MainPage, "UpdateSeminar", null);
                                break;
                            case "tournaments.json":
                                TournamentDataManager.Tournaments = JsonHelper.Deserialize<List<Tournament>>(json);
                                MessagingCenter.Send<Page, Tournament>(Application.Current.MainPage, "UpdateTournament", null);
                                break;
                            case "matches.json":
                                DataManager.MatchDataManager.ListItems = JsonHelper.Deserialize<List<Match>>(json);
                                MessagingCenter.Send<Page, Match>(Application.Current.MainPage, "UpdateMatch", null);
                                break;
                            case "notes.json":
                                NoteDataManager.Notes = JsonHelper.Deserialize<List<Note>>(json);
                                // Runs after the list is replaced, so the special note is added to
                                // the server copy rather than being lost with the old list.
                                NoteDataManager.AddSpecialNote();
                                MessagingCenter.Send<Page, Note>(Application.Current.MainPage, "UpdateNote", null);
                                break;
                            case "teams.json":
                                DataManager.TeamDataManager.ListItems = JsonHelper.Deserialize<List<Team>>(json);
                                MessagingCenter.Send<Page, Team>(Application.Current.MainPage, "UpdateTeam", null);
                                break;
                            case "teammembers.json":
                                DataManager.TeamMemberDataManager.ListItems = JsonHelper.Deserialize<List<TeamMember>>(json);
                                MessagingCenter.Send<Page, TeamMember>(Application.Current.MainPage, "UpdateTeamMember", null);
                                break;
                            case "attendances.json":
                                DataManager.AttendanceDataManager.ListItems = JsonHelper.Deserialize<List<Attendance>>(json);
                                MessagingCenter.Send<Page, Attendance>(Application.Current.MainPage, "UpdateAttendance", null);
                                break;
                            case "beltpromotions.json":
                                DataManager.BeltPromotionDataManager.ListItems = JsonHelper.Deserialize<List<BeltPromotion>>(json);
                                MessagingCenter.Send<Page, BeltPromotion>(Application.Current.MainPage, "UpdateBeltPromotion", null);
                                break;
                            case "medias.json":
                                MediaDataManager.Medias = JsonHelper.Deserialize<List<Media>>(json);
                                MessagingCenter.Send<Page, Media>(Application.Current.MainPage, "UpdateMedia", null);
                                // Awaited inside the case, so the indicator count for this
                                // download stays held until every media file has been handled.
                                await DownloadMediaFiles();
                                break;
                            default:
                                {
                                    // Login files do not count toward DownloadsCompleted. Setting
                                    // read here means a later parse failure in this case will not
                                    // take the count back a second time.
                                    downloadCompleteCounter--;
                                    read = true;
                                    if (fileName.Contains("@")) // This is an email
                                    {
                                        // An email-named file holds a list whose first item is the
                                        // user name.
                                        LoginManager.UserName = JsonHelper.Deserialize<List<string>>(json)[0];
                                    }
                                    else // This is a username
                                    {
                                        // A user-name file is named after the user with .dat. Its
                                        // list holds the password first and the email second.
                                        LoginManager.UserName = fileName.Replace(".dat", "");
                                        var emailAndPassword = JsonHelper.Deserialize<List<string>>(json);
                                        LoginManager.Password = emailAndPassword[0];
                                        LoginManager.Email = emailAndPassword[1];
                                    }
                                }
                                break;
                        }
                    }
                }
                else if (fileName.EndsWith(".dat"))
                {
                    // A missing .dat file means there is no such account. It is taken back out of
                    // the download count because it was counted at the start.
                    downloadCompleteCounter--; // no such account: nothing to count
                }
                // From here on, a thrown exception must not reduce the counter, since this file
                // has already been counted correctly.
                read = true;

                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);

                //This is good for the timer thing as no need to check for user unless we got all files.
                if (DownloadsCompleted() && LoginManager.IsLoggedIn()) //Then we need to delete all orphaned media files from the users offline directory.
                {
                    // Only runs once all data files have been counted and a user is logged in, so
                    // the media list is complete before cleanup relies on it.
                    MediaDataManager.CleanupMediaIDs();
                }
            }
            catch (AmazonS3Exception)
            {
                // Takes the count back only when the failure came before the data was read. An
                // AmazonS3Exception is handled the same way as any other exception.
                if (!read) downloadCompleteCounter--;
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
            }
            catch (Exception)
            {
                if (!read) downloadCompleteCounter--;
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
            }
        }

        /// <summary>
        /// Purges media first, then fetches each listed media file in order. Each fetch waits for
        /// the previous one to finish.
        /// </summary>
        public static async Task DownloadMediaFiles()
        {
            await MediaDataManager.PurgeMedia();
            foreach (Media media in MediaDataManager.Medias)
            {
                await DownloadMediaFile(media.Source);
            }
        }

        /// <summary>
        /// Uploads one media file as raw bytes, without encryption. It skips the upload when the
        /// name is already known online or found on the server, or when the file is absent or
        /// resolves outside the personal folder.
        /// </summary>
        private static async Task UploadMediaFile(string fileName)
        {
            var s3Client = S3Utils.S3Client;

            try
            {
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (++activeSyncCounter) > 0);

                // The local cache answers first, which saves a server check for media already
                // uploaded this session.
                var fileOnServer = m_OnlineFiles.Contains(fileName);
                if (!fileOnServer)
                {
                    fileOnServer = await S3Utils.FileExist(fileName);
                }

                if (fileOnServer)
                {
                    MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
                    return;
                }

                var localFilePath = GetPersonalFilePath(fileName);
                // A null path means the name resolved outside the personal folder, so nothing is
                // sent.
                if (localFilePath == null || !File.Exists(localFilePath))
                {
                    MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
                    return;
                }

                await s3Client.PutObjectAsync(new PutObjectRequest()
                {
                    BucketName = "mybjjnotes".ToLowerInvariant(), //needed to make request successful
                    FilePath = localFilePath,
                    Key = Path.Combine(Constants.USER_FOLDER, fileName)
                });

                // Recorded only after PutObjectAsync returns without throwing. A failed upload is
                // therefore tried again next time.
                AddOnlineFile(fileName);

                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
            }
            catch (AmazonS3Exception)
            {
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
                //bucket not found, no file on server, connection problems
            }
            catch (Exception)
            {
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
            }
        }

        /// <summary>
        /// Fetches one media file into the personal folder. It skips the download when the name is
        /// already offline, absent from the server, or would resolve outside the personal folder.
        /// </summary>
        private static async Task DownloadMediaFile(string fileName)
        {
            var s3Client = S3Utils.S3Client;

            try
            {
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (++activeSyncCounter) > 0);

                bool fileOnServer = await S3Utils.FileExist(fileName);
                if (fileOnServer)
                {
                    // Records the server copy even when no download follows. A later
                    // UploadMediaFile of the same name then skips the server check.
                    AddOnlineFile(fileName);
                }

                if ((m_OfflineFiles.Contains(fileName) || !fileOnServer))
                {
                    MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
                    return;
                }

                var localFilePath = GetPersonalFilePath(fileName);
                if (localFilePath == null)
                {
                    MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
                    return;
                }

                GetObjectResponse response = await s3Client.GetObjectAsync(new GetObjectRequest
                {
                    BucketName = "mybjjnotes".ToLowerInvariant(), //needed to make request successful
                    Key = Path.Combine(Constants.USER_FOLDER, fileName)
                });

                if (response.Key != Path.Combine(Constants.USER_FOLDER, fileName))
                {
                    return;
                }

                await Task.Run(() =>
                {
                    //Using the response.ResponseStream.
                    using (var br = new BinaryReader(response.ResponseStream))
                    {
                        // Reads the whole object at once using the stream's reported length, so
                        // the file is held in memory before it is written.
                        var imgbytes = br.ReadBytes(Convert.ToInt32(response.ResponseStream.Length));

                        if (response.Key != Path.Combine(Constants.USER_FOLDER, fileName))
                        {
                            return;
                        }

                        // FileMode.Create overwrites any existing file of the same name.
                        using (var bw = new BinaryWriter(new FileStream(localFilePath, FileMode.Create, FileAccess.ReadWrite)))
                        {
                            bw.Write(imgbytes);
                            bw.Close();
                        }
                        br.Close();
                    }
                });

                // Added only after the bytes are written, so a failed download is retried on the
                // next pass.
                AddOfflineFile(fileName);

                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
            }
            catch (AmazonS3Exception)
            {
                //bucket not found, no file on server, connection problems
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
            }
            catch (Exception)
            {
                MessagingCenter.Send<Page, bool>(Application.Current.MainPage, "SetSyncIndicator", (--activeSyncCounter) > 0);
            }
        }

        /// <summary>
        /// Resolves a name against the personal folder and returns null if the result lies outside
        /// it. With the folder /p, the name "a.jpg" gives /p/a.jpg, but "../x" resolves to /x and
        /// returns null. An empty folder path falls back to the current directory.
        /// </summary>
        private static string GetPersonalFilePath(string fileName)
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(personal) ? "." : personal);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // Adds a trailing separator so that a sibling such as /pother does not pass the prefix
            // test for /p.
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.Ordinal) ? fullPath : null;
        }

        /// <summary>
        /// Deletes a media object from the user folder if it exists, then drops the name from the
        /// online cache. All failures are swallowed, so if the existence check throws, the name
        /// stays cached as online.
        /// </summary>
        public static async Task DeleteMediaFile(string fileName)
        {
            var s3Client = S3Utils.S3Client;

            try
            {
                var fileOnServer = await S3Utils.FileExist(fileName);
                if (fileOnServer)
                {
                    await s3Client.DeleteObjectAsync(new DeleteObjectRequest()
                    {
                        BucketName = "mybjjnotes".ToLowerInvariant(), //needed to make request successful
                        Key = Path.Combine(Constants.USER_FOLDER, fileName)
                    });
                }

                // A later media file may take the same name, so it must not count as online.
                if (m_OnlineFiles.Contains(fileName))
                {
                    m_OnlineFiles.Remove(fileName);
                }
            }
            catch (AmazonS3Exception)
            {
                //bucket not found, no file on server, connection problems
            }
            catch (Exception)
            {
                //its fine, file already deleted
            }
        }

        /// <summary>
        /// Deletes every object under the user folder's prefix, then the folder key itself. Errors
        /// are swallowed, so a partial delete ends without any signal to the caller.
        /// </summary>
        public static async Task DeleteUserFolder()
        {
            var s3Client = S3Utils.S3Client;

            try
            {
                // S3 has no folders: each file under the folder's name is deleted, a page at a time.
                ListObjectsV2Response listed;
                do
                {
                    // Each pass lists from the start again with no continuation token. Because the
                    // previous page's objects were just deleted, the next listing returns the ones
                    // that remain.
                    listed = await s3Client.ListObjectsV2Async(new ListObjectsV2Request()
                    {
                        BucketName = "mybjjnotes".ToLowerInvariant(),
                        Prefix = Constants.USER_FOLDER + "/"
                    });
                    foreach (var file in listed.S3Objects)
                    {
                        await s3Client.DeleteObjectAsync("mybjjnotes".ToLowerInvariant(), file.Key);
                    }
                } while (listed.IsTruncated);

                // Removes an object stored under the bare folder name, which the prefix listing
                // with a trailing slash does not match.
                await s3Client.DeleteObjectAsync(new DeleteObjectRequest()
                {
                    BucketName = "mybjjnotes".ToLowerInvariant(), //needed to make request successful
                    Key = Constants.USER_FOLDER
                });
            }
            catch (AmazonS3Exception)
            {
                //its fine, folder doesnt exist
            }
            catch (Exception)
            {
                //its fine, file already deleted
            }
        }
    }
}
