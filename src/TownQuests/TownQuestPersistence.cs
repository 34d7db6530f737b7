/*
 * Keeps each character's quest board state in one text file per character and world, under the
 * BepInEx config path. Every public accessor first calls EnsureLoadedForCurrentPlayer, which
 * detects a change of character or world, saves the old context, and loads the new file into
 * TownQuestPlayerManager, TownQuestBossProgression and the local cooldown table. It then applies
 * any pending reset version from config. Cooldowns are held only in this class, while quest
 * progress and boss unlocks live in the other classes and are pulled through their export calls on
 * every save. SaveNow rewrites the whole file each time, and ForgetLoadedCharacter saves and then
 * clears everything so the next access reads the file again.
 */
using BepInEx;
using WelveNor.Registration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace WelveNor.TownQuests
{
    public static class TownQuestPersistence
    {
        /// <summary>
        /// Maps a quest ID to the Unix time in seconds at which its cooldown ends. Keys compare
        /// ignoring case, so "Q1" and "q1" share one entry.
        /// </summary>
        private static readonly Dictionary<string, long> CooldownReadyAt =
            new Dictionary<string, long>(
                StringComparer.OrdinalIgnoreCase
            );

        /// <summary>
        /// Resolves to &lt;config path&gt;/WelveNor/TownQuests/Players. Every save file sits
        /// directly in this folder.
        /// </summary>
        private static readonly string SaveDirectory =
            Path.Combine(
                Paths.ConfigPath,
                "WelveNor",
                "TownQuests",
                "Players"
            );

        /// <summary>
        /// Becomes true once a character's file has been read or found missing. SaveNow writes
        /// nothing while it is false.
        /// </summary>
        private static bool _loaded;

        /// <summary>
        /// Together with _loadedWorldUid, this identifies the context whose data is in memory. A
        /// change in either one causes a save followed by a reload.
        /// </summary>
        private static long _loadedCharacterId;

        private static string _loadedCharacterName = "";

        private static long _loadedWorldUid;

        private static string _loadedFilePath = "";

        /// <summary>
        /// The reset version read from the loaded file, or 0 if the file had none. It is compared
        /// with the configured value to decide whether a reset is due.
        /// </summary>
        private static int _loadedResetVersion;

        public static bool EnsureLoadedForCurrentPlayer()
        {
            Player player = Player.m_localPlayer;

            if (player == null)
            {
                return false;
            }

            if (ZNet.instance == null)
            {
                return false;
            }

            long playerId =
                player.GetPlayerID();

            // A null name falls back to "Unknown", and that fallback also becomes part of the save
            // file name.
            string playerName =
                player.GetPlayerName()
                ?? "Unknown";

            long worldUid =
                ZNet.instance.GetWorldUID();

            // A world UID of 0 means the world is not ready. Nothing is loaded, so callers get
            // false and skip their work.
            if (worldUid == 0)
            {
                Debug.LogWarning(
                    "[TownQuestBoard] World UID is not ready yet."
                );

                return false;
            }

            int currentResetVersion =
                GetConfiguredResetVersion();

            // Fast path: for the same character in the same world, only the configured reset
            // version is rechecked, so raising it during a session triggers a reset without a
            // reload.
            if (
                _loaded &&
                _loadedCharacterId == playerId &&
                _loadedWorldUid == worldUid
            )
            {
                if (currentResetVersion > _loadedResetVersion)
                {
                    ApplyResetVersion(currentResetVersion);
                }

                return true;
            }

            // When switching context, the previous character's data is saved to its own file
            // before the in-memory state is replaced.
            if (_loaded)
            {
                SaveNow();
            }

            _loadedCharacterId = playerId;
            _loadedCharacterName = playerName;
            _loadedWorldUid = worldUid;

            Directory.CreateDirectory(
                SaveDirectory
            );

            _loadedFilePath = BuildSavePath(
                playerId,
                playerName,
                worldUid
            );

            // LoadCurrentCharacter overwrites this 0 with the file's RESETVERSION record, if there
            // is one.
            _loadedResetVersion = 0;

            LoadCurrentCharacter();

            // This must be set before ApplyResetVersion runs, because that method's SaveNow call
            // writes nothing while _loaded is false.
            _loaded = true;

            // Example: the file holds RESETVERSION|2 and the config says 3, so all progress is
            // wiped and 3 is saved. On later loads 3 is not greater than 3, so nothing happens.
            // Lowering the config to 1 never triggers a reset.
            if (currentResetVersion > _loadedResetVersion)
            {
                ApplyResetVersion(currentResetVersion);
            }

            Debug.Log(
                "[TownQuestBoard] Quest context loaded. " +
                $"Character: {_loadedCharacterName} | " +
                $"Character ID: {_loadedCharacterId} | " +
                $"World UID: {_loadedWorldUid} | " +
                $"Reset Version: {_loadedResetVersion}"
            );

            return true;
        }

        /// <summary>
        /// A missing config entry counts as 0 and negative values are clamped to 0. Since the
        /// loaded version is never below 0, neither case can ever trigger a reset.
        /// </summary>
        private static int GetConfiguredResetVersion()
        {
            if (Config.QuestResetVersion == null)
            {
                return 0;
            }

            return Math.Max(
                0,
                Config.QuestResetVersion.Value
            );
        }

        private static void ApplyResetVersion(
            int newResetVersion
        )
        {
            // Only moves the version upward. An equal or lower value leaves all state untouched.
            if (newResetVersion <= _loadedResetVersion)
            {
                return;
            }

            int oldResetVersion = _loadedResetVersion;

            // Clears cooldowns, quest progress, the kill patch's counted deaths and boss
            // progression, then records the new version. The save that follows writes the emptied
            // state together with the new version, so the reset is not repeated on the next load.
            CooldownReadyAt.Clear();

            TownQuestPlayerManager.ImportPersistedProgress(
                Array.Empty<TownQuestPlayerProgress>()
            );

            TownQuestKillPatch.ResetCountedDeaths();

            TownQuestBossProgression.ResetAllBossProgression();

            _loadedResetVersion = newResetVersion;

            SaveNow();

            Debug.LogWarning(
                "[TownQuestBoard] Quest reset applied. " +
                $"Character: {_loadedCharacterName} | " +
                $"World UID: {_loadedWorldUid} | " +
                $"Reset Version: {oldResetVersion} -> {newResetVersion}"
            );

            // The message goes to the local player only. Any failure in showing it is logged and
            // does not undo the reset.
            ShowCenterMessageSafe(
                Player.m_localPlayer,
                "Quest Board progress has been reset."
            );
        }

        /// <summary>
        /// Each call rewrites the whole file from the current exported state. Nothing is written if
        /// no context could be loaded.
        /// </summary>
        public static void NotifyProgressChanged()
        {
            if (!EnsureLoadedForCurrentPlayer())
            {
                return;
            }

            SaveNow();
        }

        /// <summary>
        /// Sets or replaces the cooldown end for a quest and saves at once. The value is an
        /// absolute Unix time in seconds, not a duration.
        /// </summary>
        public static void SetCooldown(
            string questId,
            long readyAtUnixSeconds
        )
        {
            if (string.IsNullOrWhiteSpace(questId))
            {
                return;
            }

            if (!EnsureLoadedForCurrentPlayer())
            {
                return;
            }

            CooldownReadyAt[questId] =
                readyAtUnixSeconds;

            SaveNow();
        }

        /// <summary>
        /// Returns the seconds left as a double. Unknown quests, blank IDs and an unloaded context
        /// all give 0.
        /// </summary>
        public static double GetCooldownRemaining(
            string questId
        )
        {
            if (string.IsNullOrWhiteSpace(questId))
            {
                return 0.0;
            }

            if (!EnsureLoadedForCurrentPlayer())
            {
                return 0.0;
            }

            if (
                !CooldownReadyAt.TryGetValue(
                    questId,
                    out long readyAt
                )
            )
            {
                return 0.0;
            }

            long now =
                DateTimeOffset
                    .UtcNow
                    .ToUnixTimeSeconds();

            long remaining =
                readyAt - now;

            // Example: ready at 1,000,060 with now at 1,000,000 returns 60. Once now reaches the
            // ready time, the entry is removed, the file is saved, and 0 is returned.
            if (remaining <= 0)
            {
                CooldownReadyAt.Remove(
                    questId
                );

                SaveNow();
                return 0.0;
            }

            return remaining;
        }

        public static void ClearCooldown(
            string questId
        )
        {
            if (string.IsNullOrWhiteSpace(questId))
            {
                return;
            }

            if (!EnsureLoadedForCurrentPlayer())
            {
                return;
            }

            // Saves only when an entry was actually removed.
            if (
                CooldownReadyAt.Remove(
                    questId
                )
            )
            {
                SaveNow();
            }
        }

        /// <summary>
        /// Writes nothing before a context is loaded or when the path is blank.
        /// </summary>
        public static void SaveNow()
        {
            if (!_loaded)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(
                _loadedFilePath
            ))
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(
                    SaveDirectory
                );

                List<string> lines =
                    new List<string>();

                // Writes a header and then the records, one per line, with fields split by '|'.
                // The loader reads none of the VERSION, CHARACTER or WORLD records back.
                lines.Add(
                    "VERSION|4"
                );

                // Text fields are stored as Base64 of their UTF-8 bytes, so a name or ID
                // containing '|' or a line break cannot break a record apart.
                lines.Add(
                    "CHARACTER|" +
                    EncodeText(
                        _loadedCharacterName
                    ) +
                    "|" +
                    _loadedCharacterId
                );

                lines.Add(
                    "WORLD|" +
                    _loadedWorldUid
                );

                lines.Add(
                    "RESETVERSION|" +
                    _loadedResetVersion
                );

                List<TownQuestPlayerProgress>
                    progressList =
                    TownQuestPlayerManager
                        .ExportPersistedProgress();

                foreach (
                    TownQuestPlayerProgress progress
                        in progressList
                )
                {
                    // Entries without a quest ID are skipped, since the loader would discard them
                    // anyway.
                    if (
                        progress == null ||
                        string.IsNullOrWhiteSpace(
                            progress.QuestId
                        )
                    )
                    {
                        continue;
                    }

                    // Example line for three kills on an accepted, unfinished quest:
                    // PROGRESS|<base64 id>|3|0|1|0|0|<accepted ticks>|0.
                    lines.Add(
                        "PROGRESS|" +
                        EncodeText(
                            progress.QuestId
                        ) +
                        "|" +
                        progress.CurrentAmount +
                        "|" +
                        progress.SecondCurrentAmount +
                        "|" +
                        BoolToInt(
                            progress.Accepted
                        ) +
                        "|" +
                        BoolToInt(
                            progress.Completed
                        ) +
                        "|" +
                        BoolToInt(
                            progress.RewardClaimed
                        ) +
                        "|" +
                        progress.AcceptedAtTicks +
                        "|" +
                        progress.CompletedAtTicks
                    );
                }

                // Cooldowns are written as stored, including ones whose time has already passed.
                // The loader drops those.
                foreach (
                    KeyValuePair<string, long> pair
                        in CooldownReadyAt
                )
                {
                    lines.Add(
                        "COOLDOWN|" +
                        EncodeText(
                            pair.Key
                        ) +
                        "|" +
                        pair.Value
                    );
                }
                
                List<string> bossUnlocks =
                    TownQuestBossProgression
                        .ExportPersistedBossUnlocks();

                foreach (
                    string bossUnlockId
                    in bossUnlocks
                )
                {
                    if (
                        string.IsNullOrWhiteSpace(
                            bossUnlockId
                        )
                    )
                    {
                        continue;
                    }

                    lines.Add(
                        "BOSSUNLOCK|" +
                        EncodeText(
                            bossUnlockId
                        )
                    );
                }

                // The new contents go to a .tmp file first and replace the real file only after
                // the full write succeeds, so an exception during writing leaves the previous save
                // in place.
                string tempPath =
                    _loadedFilePath +
                    ".tmp";

                File.WriteAllLines(
                    tempPath,
                    lines,
                    Encoding.UTF8
                );

                if (
                    File.Exists(
                        _loadedFilePath
                    )
                )
                {
                    File.Delete(
                        _loadedFilePath
                    );
                }

                File.Move(
                    tempPath,
                    _loadedFilePath
                );
            }
            catch (Exception ex)
            {
                // The error is logged and the in-memory state is kept, so the next save tries
                // again.
                Debug.LogError(
                    "[TownQuestBoard] Could not save " +
                    $"quest progress: {ex}"
                );
            }
        }

        /// <summary>
        /// Empties all in-memory state first, so a missing file or a failed read leaves this
        /// character empty instead of holding the previous character's data.
        /// </summary>
        private static void LoadCurrentCharacter()
        {
            CooldownReadyAt.Clear();

            TownQuestPlayerManager.ImportPersistedProgress(
                Array.Empty<TownQuestPlayerProgress>()
            );

            TownQuestBossProgression.ImportPersistedBossUnlocks(
                Array.Empty<string>()
            );

            _loadedResetVersion = 0;

            // A missing file means this character and world pair has no save yet. State stays
            // empty, and the first save creates the file.
            if (!File.Exists(
                _loadedFilePath
            ))
            {
                Debug.Log(
                    "[TownQuestBoard] No existing quest save " +
                    $"for {_loadedCharacterName} " +
                    $"in world {_loadedWorldUid}. " +
                    "Starting fresh."
                );

                return;
            }

            try
            {
                string[] lines =
                    File.ReadAllLines(
                        _loadedFilePath,
                        Encoding.UTF8
                    );

                List<
                    TownQuestPlayerProgress
                > loadedProgress =
                    new List<
                        TownQuestPlayerProgress
                    >();
                
                List<string> loadedBossUnlocks =
                    new List<string>();

                // Taken once, so every cooldown in the file is judged against the same moment.
                long now =
                    DateTimeOffset
                        .UtcNow
                        .ToUnixTimeSeconds();

                foreach (string rawLine in lines)
                {
                    if (string.IsNullOrWhiteSpace(
                        rawLine
                    ))
                    {
                        continue;
                    }

                    // Base64 never contains '|', so splitting on it cannot cut an encoded field in
                    // two.
                    string[] parts =
                        rawLine.Split(
                            '|'
                        );

                    if (parts.Length == 0)
                    {
                        continue;
                    }

                    string recordType =
                        parts[0];

                    // Record types match ignoring case. Any other type, including the header
                    // records, falls through and is ignored.
                    if (
                        string.Equals(
                            recordType,
                            "RESETVERSION",
                            StringComparison
                                .OrdinalIgnoreCase
                        )
                    )
                    {
                        if (parts.Length < 2)
                        {
                            continue;
                        }

                        _loadedResetVersion =
                            Math.Max(
                                0,
                                ParseInt(
                                    parts[1]
                                )
                            );
                    }
                    else if (
                        string.Equals(
                            recordType,
                            "PROGRESS",
                            StringComparison
                                .OrdinalIgnoreCase
                        )
                    )
                    {
                        // A PROGRESS line needs all nine fields: type, ID, two amounts, three
                        // flags and two tick values. Shorter lines are dropped whole.
                        if (parts.Length < 9)
                        {
                            continue;
                        }
                        
                        string questId =
                            DecodeText(
                                parts[1]
                            );

                        if (string.IsNullOrWhiteSpace(
                            questId
                        ))
                        {
                            continue;
                        }

                        // Numeric or flag fields that fail to parse become 0 or false; the line is
                        // still accepted.
                        TownQuestPlayerProgress progress =
                            new TownQuestPlayerProgress
                            {
                                QuestId = questId,

                                CurrentAmount =
                                    ParseInt(
                                        parts[2]
                                    ),

                                SecondCurrentAmount =
                                    ParseInt(
                                        parts[3]
                                    ),

                                Accepted =
                                    ParseBool(
                                        parts[4]
                                    ),

                                Completed =
                                    ParseBool(
                                        parts[5]
                                    ),

                                RewardClaimed =
                                    ParseBool(
                                        parts[6]
                                    ),

                                AcceptedAtTicks =
                                    ParseLong(
                                        parts[7]
                                    ),

                                CompletedAtTicks =
                                    ParseLong(
                                        parts[8]
                                    )
                            };

                        loadedProgress.Add(
                            progress
                        );
                    }
                    else if (
                        string.Equals(
                            recordType,
                            "COOLDOWN",
                            StringComparison
                                .OrdinalIgnoreCase
                        )
                    )
                    {
                        if (parts.Length < 3)
                        {
                            continue;
                        }

                        string questId =
                            DecodeText(
                                parts[1]
                            );

                        long readyAt =
                            ParseLong(
                                parts[2]
                            );

                        // IDs that cannot be decoded come back empty and are skipped here.
                        if (string.IsNullOrWhiteSpace(
                            questId
                        ))
                        {
                            continue;
                        }

                        // Cooldowns that ended while the game was closed are not restored.
                        if (readyAt <= now)
                        {
                            continue;
                        }

                        // A later line for the same quest overwrites an earlier one.
                        CooldownReadyAt[questId] =
                            readyAt;
                    }
                    else if (
                        string.Equals(
                            recordType,
                            "BOSSUNLOCK",
                            StringComparison
                                .OrdinalIgnoreCase
                        )
                    )
                    {
                        if (parts.Length < 2)
                        {
                            continue;
                        }

                        string bossUnlockId =
                            DecodeText(
                                parts[1]
                            );

                        if (string.IsNullOrWhiteSpace(
                            bossUnlockId
                        ))
                        {
                            continue;
                        }

                        loadedBossUnlocks.Add(
                            bossUnlockId
                        );
                    }
                }

                // Progress and boss unlocks are handed over only after the whole file has been
                // parsed.
                TownQuestPlayerManager
                    .ImportPersistedProgress(
                        loadedProgress
                    );
                
                TownQuestBossProgression
                    .ImportPersistedBossUnlocks(
                        loadedBossUnlocks
                    );

                Debug.Log(
                    "[TownQuestBoard] Loaded quest save for " +
                    $"{_loadedCharacterName} | " +
                    $"World UID: {_loadedWorldUid} | " +
                    $"Reset Version: {_loadedResetVersion} | " +
                    $"Progress entries: {loadedProgress.Count} | " +
                    $"Cooldowns: {CooldownReadyAt.Count} | " +
                    $"Boss unlocks: {loadedBossUnlocks.Count}"
                );
            }
            catch (Exception ex)
            {
                Debug.LogError(
                    "[TownQuestBoard] Could not load quest " +
                    $"progress: {ex}"
                );

                // With no path, SaveNow writes nothing, so the file that could not be read keeps
                // its progress.
                _loadedFilePath = "";
            }
        }

        /// <summary>
        /// Example: name "A/B", ID 123 and world 456 give "AB_123_World_456.tqsave" in the save
        /// folder. The ID and world UID in the name keep files apart for characters that share a
        /// name.
        /// </summary>
        private static string BuildSavePath(
            long characterId,
            string characterName,
            long worldUid
        )
        {
            string safeCharacterName =
                MakeSafeFileName(
                    characterName
                );

            string fileName =
                safeCharacterName +
                "_" +
                characterId +
                "_World_" +
                worldUid +
                ".tqsave";

            return Path.Combine(
                SaveDirectory,
                fileName
            );
        }

        /// <summary>
        /// Removes every character the operating system forbids in file names, then trims. A blank
        /// input, or one left blank after removal, becomes "Character".
        /// </summary>
        private static string MakeSafeFileName(
            string value
        )
        {
            if (
                string.IsNullOrWhiteSpace(
                    value
                )
            )
            {
                return "Character";
            }

            char[] invalidChars =
                Path.GetInvalidFileNameChars();

            string safe = new string(
                value
                    .Where(c =>
                        !invalidChars.Contains(
                            c
                        )
                    )
                    .ToArray()
            );

            if (
                string.IsNullOrWhiteSpace(
                    safe
                )
            )
            {
                safe = "Character";
            }

            return safe.Trim();
        }

        /// <summary>
        /// Null or empty input gives an empty field. Example: "Ab" is the bytes 0x41 0x62, which
        /// encode to "QWI=".
        /// </summary>
        private static string EncodeText(
            string value
        )
        {
            if (
                string.IsNullOrEmpty(
                    value
                )
            )
            {
                return "";
            }

            byte[] bytes =
                Encoding.UTF8.GetBytes(
                    value
                );

            return Convert.ToBase64String(
                bytes
            );
        }

        /// <summary>
        /// Blank or malformed Base64 returns an empty string instead of throwing, and that empty
        /// result makes the caller skip the record.
        /// </summary>
        private static string DecodeText(
            string value
        )
        {
            if (
                string.IsNullOrWhiteSpace(
                    value
                )
            )
            {
                return "";
            }

            try
            {
                byte[] bytes =
                    Convert.FromBase64String(
                        value
                    );

                return Encoding.UTF8.GetString(
                    bytes
                );
            }
            catch
            {
                return "";
            }
        }

        private static int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// Accepts "1" or "true" in any case. Everything else, including null, is false.
        /// </summary>
        private static bool ParseBool(string value)
        {
            return value == "1" ||
                   string.Equals(
                       value,
                       "true",
                       StringComparison.OrdinalIgnoreCase
                   );
        }

        /// <summary>
        /// Text that cannot be parsed, or is out of range, yields 0.
        /// </summary>
        private static int ParseInt(string value)
        {
            int result;

            return int.TryParse(
                value,
                out result
            )
                ? result
                : 0;
        }

        /// <summary>
        /// Text that cannot be parsed, or is out of range, yields 0.
        /// </summary>
        private static long ParseLong(string value)
        {
            long result;

            return long.TryParse(
                value,
                out result
            )
                ? result
                : 0L;
        }

        /// <summary>
        /// Uses reflection to find the first instance method on Character named Message whose first
        /// two parameters are a MessageHud.MessageType and a string. It then calls that method with
        /// the center type and the message text.
        /// </summary>
        private static void ShowCenterMessageSafe(
            Player player,
            string message
        )
        {
            if (player == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(
                message
            ))
            {
                return;
            }

            try
            {
                MethodInfo[] methods =
                    typeof(Character)
                        .GetMethods(
                            BindingFlags.Instance |
                            BindingFlags.Public |
                            BindingFlags.NonPublic
                        );

                MethodInfo method = null;

                foreach (
                    MethodInfo candidate
                        in methods
                )
                {
                    if (
                        !string.Equals(
                            candidate.Name,
                            "Message",
                            StringComparison.Ordinal
                        )
                    )
                    {
                        continue;
                    }

                    ParameterInfo[] candidateParameters =
                        candidate.GetParameters();

                    if (candidateParameters.Length < 2)
                    {
                        continue;
                    }

                    if (
                        candidateParameters[0].ParameterType !=
                        typeof(
                            MessageHud.MessageType
                        )
                    )
                    {
                        continue;
                    }

                    if (
                        candidateParameters[1].ParameterType !=
                        typeof(string)
                    )
                    {
                        continue;
                    }

                    method = candidate;
                    break;
                }

                // If no method matches, a warning is logged and nothing is shown.
                if (method == null)
                {
                    Debug.LogWarning(
                        "[TownQuestBoard] Could not find " +
                        "current Character.Message method."
                    );

                    return;
                }

                ParameterInfo[] parameters =
                    method.GetParameters();

                object[] invokeArgs =
                    new object[parameters.Length];

                invokeArgs[0] =
                    MessageHud.MessageType
                        .Center;

                invokeArgs[1] = message;

                // Every further parameter gets its declared default, a zeroed value for value
                // types, or null. This lets an overload with extra parameters still be invoked.
                for (
                    int i = 2;
                    i < parameters.Length;
                    i++
                )
                {
                    ParameterInfo parameter =
                        parameters[i];

                    if (
                        parameter.HasDefaultValue
                    )
                    {
                        invokeArgs[i] =
                            parameter.DefaultValue;
                    }
                    else if (
                        parameter
                            .ParameterType
                            .IsValueType
                    )
                    {
                        invokeArgs[i] =
                            Activator.CreateInstance(
                                parameter
                                    .ParameterType
                            );
                    }
                    else
                    {
                        invokeArgs[i] = null;
                    }
                }

                method.Invoke(
                    player,
                    invokeArgs
                );
            }
            catch (Exception ex)
            {
                // Lookup or invocation failures are logged as warnings and do not reach the
                // caller.
                Debug.LogWarning(
                    "[TownQuestBoard] Failed to show " +
                    $"reset message: {ex.Message}"
                );
            }
        }

        /// <summary>
        /// Saves the current context if one is loaded, then clears the identity, the path and all
        /// in-memory progress, cooldowns and boss unlocks. The next EnsureLoadedForCurrentPlayer
        /// call reads from disk again.
        /// </summary>
        public static void ForgetLoadedCharacter()
        {
            if (_loaded)
            {
                SaveNow();
            }

            _loaded = false;
            _loadedCharacterId = 0;
            _loadedCharacterName = "";
            _loadedWorldUid = 0;
            _loadedResetVersion = 0;
            _loadedFilePath = "";

            CooldownReadyAt.Clear();

            TownQuestPlayerManager
                .ImportPersistedProgress(
                    Array.Empty<
                        TownQuestPlayerProgress
                    >()
                );

            TownQuestBossProgression
                .ImportPersistedBossUnlocks(
                    Array.Empty<string>()
                );
        }
    }
}
