/*
 * Exercises the notification facade, the IceTimer and the TaltetixConf settings loader. The
 * Listener mediator records each notification name it receives, so the recorded list shows which
 * sends reached it and in what order. The settings tests check the flags both after a normal Init
 * and after Init on paths that give no settings object.
 */
using System.Collections.Generic;
using NorvaDex.Interfaces;
using NorvaDex.Patterns;
using UnityEngine;
using Xunit;

/// <summary>The NorvaDex notifications, the timers and the settings file.</summary>
public class FrameworkTests
{
    /// <summary>
    /// Listens only to names 1 and 2, and sends 1 from OnRegister, so it receives its own message
    /// as soon as it is registered.
    /// </summary>
    class Listener : Mediator
    {
        public readonly List<int> got = new List<int>();
        public override IList<int> ListNotificationInterests() { return new List<int> { 1, 2 }; }
        public override void OnRegister() { SendNotification(1, "hello"); }
        /// <summary>
        /// A notification named 1 must carry the "hello" body sent in OnRegister.
        /// </summary>
        public override void HandleNotification(INotification n) { got.Add(n.Name); Assert.True(n.Name != 1 || (string)n.Body == "hello"); }
    }

    [Fact]
    public void A_mediator_gets_what_it_listed_from_its_registration_until_it_is_removed() => Isolated.Run(() =>
    {
        Listener m = new Listener();
        Facade.Instance.RegisterMediator(m);
        ((INotifier)Facade.Instance).SendNotification(2);
        Facade.Instance.SendNotification(3);
        Facade.Instance.RemoveMediator(m.MediatorName);
        Facade.Instance.SendNotification(2);
        Assert.Equal(new[] { 1, 2 }, m.got);
    });

    [Fact]
    public void A_timer_fires_after_its_delay_and_not_before() => Isolated.Run(() =>
    {
        Engine.Reset();
        int fired = 0;
        // Waits of 0.45 and then 0.1 bracket the 0.5 delay, and the extra second that follows
        // shows the callback fires only once.
        IceTimer.Start(0.5f, 1, null, () => fired++);
        Player.Wait(0.45f);
        Assert.Equal(0, fired);
        Player.Wait(0.1f);
        Assert.Equal(1, fired);
        Player.Wait(1);
        Assert.Equal(1, fired);
    });

    [Fact]
    public void The_settings_are_read_from_raw_conf_with_defaults_for_what_it_lacks() => Isolated.Run(() =>
    {
        // The settings must be unread before Init, so the values checked afterwards come from the
        // default file and its defaults.
        Assert.False(TaltetixConf.hasInit);
        TaltetixConf.Init();
        Assert.True(TaltetixConf.hasInit && TaltetixConf.isPaymentOn && TaltetixConf.voteOn && TaltetixConf.moreOn);
        Assert.Equal("https://example.com/review", TaltetixConf.voteUrl);
        Assert.False(TaltetixConf.isShowBanner);
        Assert.Equal(0, TaltetixConf.appId);
    });

    [Fact]
    public void A_settings_file_that_is_not_a_json_object_leaves_the_settings_unread() => Isolated.Run(() =>
    {
        // Neither path yields a settings object, so hasInit stays false and payment stays off.
        TaltetixConf.Init("Data/Scene/Scene0_0");
        Assert.False(TaltetixConf.hasInit);
        TaltetixConf.Init("raw/none");
        Assert.False(TaltetixConf.hasInit);
        Assert.False(TaltetixConf.isPaymentOn);
    });
}
