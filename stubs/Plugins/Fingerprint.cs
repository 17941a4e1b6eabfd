// Stand-in for Plugin.Fingerprint (not served by any registry): only the members the app calls.
// The phone has a sensor unless CrossFingerprint.SensorPresent is set to false; each check is a
// "fingerprint" dialog in AlviVio.Stubs.PhoneDialogs that waits for its answer (Herkend / Niet herkend).
using System.Threading.Tasks;
using AlviVio.Stubs;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason) { Title = title; Reason = reason; }
        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static bool SensorPresent = true;
        public static FingerprintImplementation Current { get; } = new FingerprintImplementation();
    }

    public class FingerprintImplementation
    {
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(CrossFingerprint.SensorPresent);

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
        {
            var antwoord = await PhoneDialogs.Show(new PendingDialog { Kind = "fingerprint", Title = config.Title, Message = config.Reason,
                Choices = new[] { "Herkend", "Niet herkend" } }).Result;
            return new FingerprintAuthenticationResult { Authenticated = antwoord.Choice == 0 };
        }

        // InstellingenPage calls it with the reason first, then the title.
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason, string title) =>
            AuthenticateAsync(new AuthenticationRequestConfiguration(title, reason));
    }
}
