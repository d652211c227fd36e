// Stands in for the GameSparks SDK request, response and message classes the project uses.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest SetEventKey(string key) { eventKey = key; return this; }
        public LogEventRequest SetEventAttribute(string name, string value) => Set(d => d.AddString(name, value));
        public LogEventRequest SetEventAttribute(string name, long value) => Set(d => d.AddNumber(name, value));
    }

    /// <summary>
    /// Takes no device id or OS, unlike the SDK's request. LocalServer logs every device request
    /// into the one "device" account.
    /// </summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse> { }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest SetAccessToken(string v) => Set(d => d.AddString("accessToken", v));
        public FacebookConnectRequest SetSyncDisplayName(bool v) => Set(d => d.AddBoolean("syncDisplayName", v));
        public FacebookConnectRequest SetSwitchIfPossible(bool v) => Set(d => d.AddBoolean("switchIfPossible", v));
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest SetUserName(string v) => Set(d => d.AddString("userName", v));
        public RegistrationRequest SetPassword(string v) => Set(d => d.AddString("password", v));
        public RegistrationRequest SetDisplayName(string v) => Set(d => d.AddString("displayName", v));
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest SetUserName(string v) => Set(d => d.AddString("userName", v));
        public AuthenticationRequest SetPassword(string v) => Set(d => d.AddString("password", v));
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest SetDisplayName(string v) => Set(d => d.AddString("displayName", v));
    }

    public class ListMessageRequest : GSTypedRequest<ListMessageRequest, ListMessageResponse> { }

    public class DismissMessageRequest : GSTypedRequest<DismissMessageRequest, DismissMessageResponse>
    {
        public DismissMessageRequest SetMessageId(string v) => Set(d => d.AddString("messageId", v));
    }

    public class SocialLeaderboardDataRequest : GSTypedRequest<SocialLeaderboardDataRequest, LeaderboardDataResponse>
    {
        public SocialLeaderboardDataRequest SetLeaderboardShortCode(string v) => Set(d => d.AddString("leaderboardShortCode", v));
        public SocialLeaderboardDataRequest SetEntryCount(long v) => Set(d => d.AddNumber("entryCount", v));
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string v) => Set(d => d.AddString("leaderboardShortCode", v));
        public AroundMeLeaderboardRequest SetEntryCount(long v) => Set(d => d.AddNumber("entryCount", v));
    }

    public class LeaderboardsEntriesRequest : GSTypedRequest<LeaderboardsEntriesRequest, LeaderboardsEntriesResponse>
    {
        public LeaderboardsEntriesRequest SetSocial(bool v) => Set(d => d.AddBoolean("social", v));
        public LeaderboardsEntriesRequest SetLeaderboards(List<string> v) => Set(d => d.AddStringList("leaderboards", v));
    }
}

namespace GameSparks.Api.Responses
{
    /// <summary>
    /// Only UserId and DisplayName are exposed, while the SDK's response also has NewPlayer and
    /// AuthToken. The newPlayer flag LocalServer sends is readable here only through JSONData.
    /// </summary>
    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId => response.GetString("userId");
        public string DisplayName => response.GetString("displayName");
    }

    public class RegistrationResponse : AuthenticationResponse { }
    public class LogEventResponse : GSTypedResponse { }
    public class ChangeUserDetailsResponse : GSTypedResponse { }
    public class DismissMessageResponse : GSTypedResponse { }
    public class LeaderboardDataResponse : GSTypedResponse { }
    public class AroundMeLeaderboardResponse : LeaderboardDataResponse { }
    public class LeaderboardsEntriesResponse : GSTypedResponse { }

    public class ListMessageResponse : GSTypedResponse
    {
        public GSEnumerable<GSData> MessageList => new GSEnumerable<GSData>(
            ((List<object>)response.BaseData["messageList"]).Select(m => new GSData((IDictionary<string, object>)m)));
    }
}

namespace GameSparks.Api.Messages
{
    public class ScriptMessage
    {
        public static Action<ScriptMessage> Listener;
        readonly GSData message;
        internal ScriptMessage(GSData message) { this.message = message; }
        public GSData Data => message.GetGSData("data");
        public string MessageId => message.GetString("messageId");
        public string Summary => message.GetString("summary");
    }
}
