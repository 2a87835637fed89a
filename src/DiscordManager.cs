/*
 * Keeps a Discord rich-presence status for the running program. Start stores this component as the
 * shared instance, creates the SDK client and posts the default status. Update pumps SDK callbacks
 * every frame so results arrive, and OnDisable disposes the client.
 */
using Discord;
using UnityEngine;

public class DiscordManager : MonoBehaviour
{
    public Discord.Discord discord;
    public static DiscordManager instance;

    void Start()
    {
        instance = this;
        // Discord application id (placeholder)
        discord = new Discord.Discord(0L, (ulong)CreateFlags.Default);

        UpdateRichPresence();
    }

    /// <summary>
    /// Each call builds and sends a whole new activity. The start timestamp is the current UTC
    /// time, so Discord's elapsed timer restarts on every update.
    /// </summary>
    public void UpdateRichPresence(string details = "In main menu")
    {
        var activityManager = discord.GetActivityManager();
        var activity = new Discord.Activity
        {
            Details = details,
            State = $"Program author: pelveza",
            Assets =
            {
                LargeImage = "large_image",
            },
            Timestamps = {
                Start = new System.DateTimeOffset(System.DateTime.UtcNow).ToUnixTimeSeconds()
                
            },
        };
        activityManager.UpdateActivity(activity, (res) =>
        {
            if (res == Discord.Result.Ok)
            {
                Debug.Log("Ustawiono status Discord");
            }
            else
            {
                Debug.Log("Nie udało się ustaweić statusu Discord");
            }
        });

    }
    void Update()
    {
        // Without this per-frame call, queued SDK callbacks never run, including the
        // UpdateActivity result handler.
        discord.RunCallbacks();

    }

    void OnDisable()
    {
        discord.Dispose();
    }
}
