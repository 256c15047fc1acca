// Stand-in for the Google Play Games plugin's saved-game client, for running the game without Android: keeps games in memory for the whole process, as the cloud would.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseUnmerged = 2
    }

    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public class SavedGameMetadataUpdate
    {
        private SavedGameMetadataUpdate(string description)
        {
            UpdatedDescription = description;
        }

        public bool IsDescriptionUpdated
        {
            get { return UpdatedDescription != null; }
        }

        public string UpdatedDescription { get; private set; }

        /// <summary>
        /// Only the description can be set. The plugin's builder also takes a cover image and a
        /// played time.
        /// </summary>
        public class Builder
        {
            private string description;

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(description);
            }
        }
    }

    public class SavedGameMetadata : ISavedGameMetadata
    {
        public SavedGameMetadata(string filename, string description, bool isOpen)
        {
            Filename = filename;
            Description = description;
            IsOpen = isOpen;
        }

        public bool IsOpen { get; internal set; }

        public string Filename { get; private set; }

        public string Description { get; private set; }
    }

    public class SavedGameClient : ISavedGameClient
    {
        public static readonly Dictionary<string, byte[]> Data = new Dictionary<string, byte[]>();
        public static readonly Dictionary<string, string> Descriptions = new Dictionary<string, string>();

        private readonly Func<bool> isAuthenticated;

        public SavedGameClient(Func<bool> isAuthenticated)
        {
            this.isAuthenticated = isAuthenticated;
        }

        public SavedGameRequestStatus? FailNextOpen { get; set; }

        public static void ResetCloud()
        {
            Data.Clear();
            Descriptions.Clear();
        }

        /// <summary>
        /// source and resolutionStrategy are ignored, since only one copy of each game is kept.
        /// Opening a name that is not stored creates it empty.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = SavedGameRequestStatus.Success;
            if (FailNextOpen.HasValue)
            {
                status = FailNextOpen.Value;
                FailNextOpen = null;
            }
            else if (!isAuthenticated())
            {
                status = SavedGameRequestStatus.AuthenticationError;
            }
            else if (string.IsNullOrEmpty(filename))
            {
                status = SavedGameRequestStatus.BadInputError;
            }

            if (status != SavedGameRequestStatus.Success)
            {
                Reply(callback, status, null);
                return;
            }
            if (!Data.ContainsKey(filename))
            {
                Data[filename] = new byte[0];
                Descriptions[filename] = "";
            }
            string description;
            Descriptions.TryGetValue(filename, out description);
            Reply(callback, status, new SavedGameMetadata(filename, description ?? "", true));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (completedCallback == null)
            {
                return;
            }
            if (metadata == null || !metadata.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            byte[] bytes;
            if (!Data.TryGetValue(metadata.Filename, out bytes) || bytes == null)
            {
                bytes = new byte[0];
            }
            completedCallback(SavedGameRequestStatus.Success, (byte[])bytes.Clone());
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameMetadata open = metadata as SavedGameMetadata;
            if (open == null || !open.IsOpen || updatedBinaryData == null)
            {
                Reply(callback, SavedGameRequestStatus.BadInputError, metadata);
                return;
            }
            if (!isAuthenticated())
            {
                Reply(callback, SavedGameRequestStatus.AuthenticationError, metadata);
                return;
            }
            string description = open.Description;
            if (updateForMetadata != null && updateForMetadata.IsDescriptionUpdated)
            {
                description = updateForMetadata.UpdatedDescription;
            }
            Data[open.Filename] = (byte[])updatedBinaryData.Clone();
            Descriptions[open.Filename] = description;
            open.IsOpen = false;
            Reply(callback, SavedGameRequestStatus.Success, new SavedGameMetadata(open.Filename, description, false));
        }

        private static void Reply(Action<SavedGameRequestStatus, ISavedGameMetadata> callback, SavedGameRequestStatus status, ISavedGameMetadata metadata)
        {
            if (callback != null)
            {
                callback(status, metadata);
            }
        }
    }
}
