/*
 * Saves the signed-in user to a small binary file in Unity's persistent data folder and restores
 * it when the application reaches the Loaded state. Every change to CurrentUser passes through
 * OnCurrentUserChanged. That method writes the ID, Name and Mail in that order, or deletes the
 * file when the user is null. The loader reads the fields back in the same order, so the writer
 * and the reader must change together.
 */
using System;
using System.IO;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;

namespace Ixvalin.ComponentModel
{
    public sealed class AccountInfoViewModel : ApplicationViewModel
    {
        /// <summary>
        /// File name under Application.persistentDataPath, shared by the writer in
        /// OnCurrentUserChanged and the reader in OnApplicationStateChanged.
        /// </summary>
        private const string UserCache = ".user";

        [EventCallback(ApplicationCommand.UserSignOut)]
        private void OnSignOut()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.SignOutComplete);

            // Clearing CurrentUser runs OnCurrentUserChanged with null, which deletes the cached
            // file if it exists.
            CurrentUser = null;
        }

        protected override void OnCurrentUserChanged(User user)
        {
            base.OnCurrentUserChanged(user);

            var path = Path.Combine(Application.persistentDataPath, UserCache);
            if(user != null)
            {
                try
                {
                    // FileMode.Create truncates an existing file, so a shorter record for a new
                    // user leaves none of the earlier user's bytes behind.
                    using(var writer = new BinaryWriter(File.Open(path, FileMode.Create, FileAccess.Write)))
                    {
                        // The field order and types here must match the reader's ReadInt32,
                        // ReadString, ReadString sequence.
                        writer.Write(user.ID);
                        writer.Write(user.Name);
                        writer.Write(user.Mail);
                    }
                }
                catch(Exception ex)
                {
                    // BinaryWriter throws on a null string, so a user with a null Name or Mail
                    // ends up here and is only logged.
                    Debug.LogException(ex);
                }
            }
            else if(File.Exists(path))
            {
                try
                {
                    // Only IOException is caught here, unlike the write path, which catches every
                    // exception.
                    File.Delete(path);
                }
                catch(IOException ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        protected override void OnApplicationStateChanged(ApplicationState state)
        {
            base.OnApplicationStateChanged(state);

            switch(state)
            {
                case ApplicationState.Loaded:
                {
                    // Only the Loaded state restores the user; every other state is ignored.
                    string path = Path.Combine(Application.persistentDataPath, UserCache);
                    if(File.Exists(path))
                    {
                        try
                        {
                            using(var reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read)))
                            {
                                var user = new User
                                {
                                    ID = reader.ReadInt32(),
                                    Name = reader.ReadString(),
                                    Mail = reader.ReadString()
                                };

                                // Assigning CurrentUser runs OnCurrentUserChanged again, which
                                // rewrites the same record to the file.
                                CurrentUser = user;
                            }
                        }
                        catch(Exception ex)
                        {
                            // A truncated or unreadable file, such as one ending early, is logged
                            // and CurrentUser stays as it was.
                            Debug.LogException(ex);
                        }
                    }
                }
                    break;
            }
        }
    }
}
