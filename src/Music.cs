/*
 * Plays background themes and sound effects from fixed asset path tables, indexed by enum ordinal.
 * Only one theme player exists at a time, and it is replaced when a different theme is requested.
 * Every sound effect gets its own Sound and SoundPlayer. These are kept in two parallel lists and
 * disposed once the player reports Stopped, a check made each time a new effect starts. Volumes
 * come from Game.options when playback begins.
 */
using Sce.PlayStation.Core.Audio;
using System.Collections.Generic;

namespace MELTAZO
{
    public class Music
    {
        /// <summary>
        /// Each value's ordinal is its index into _theme, so the order must match that table. None
        /// has no path and is only used to stop the theme.
        /// </summary>
        public enum ThemeSong
        {
            Game12,
            Game1,
            Game2,
            Game3,
            Map,
            Menu,
            AidaLost,
            ButterflyLost,
            CarmenLost,
            ValkiriaLost,
            SalomeLost,
            AidaWin,
            ButterflyWin,
            CarmenWin,
            ValkiriaWin,
            SalomeWin,
            Intro,
            None
        }

        /// <summary>
        /// Each ordinal indexes _sfxsong, so entries must stay in the same order as the paths. None
        /// is rejected before any lookup.
        /// </summary>
        public enum SFXSong
        {
            CastleDestroy,
            CastleCrack,
            Blacksmith,
            LevelDown,
            LevelUp,
            Sawmill,
            ButtonNo1,
            ButtonNo2,
            ButtonYes1,
            ButtonYes3,
            Click,
            Public,
            Applause,
            Cabinetmaker,
            Electrician,
            Producer,
            Sceneshifter,
            OnCut,
            NinjaStar1,
            NinjaStar2,
            Arrow1,
            Arrow2,
            Hit1,
            Hit2,
            Hit3,
            Hit4,
            Hit5,
            Hit6,
            Hit7,
            Hit8,
            Hit9,
            Hit10,
            Bull,
            Blunderbuss1,
            Blunderbuss2,
            Blunderbuss3,
            Shout1,
            Shout2,
            Shout3,
            Shout4,
            Shout5,
            Shout6,
            Shout7,
            Shout8,
            Shout9,
            None
        }

        /// <summary>
        /// Seventeen paths, one for each ThemeSong value before None, in the same order.
        /// </summary>
        static string[] _theme = {
            "/Application/Assets/music/themes/BOPGAME1.2.mp3",
            "/Application/Assets/music/themes/BOPGAME1.mp3",
            "/Application/Assets/music/themes/BOPGAME2.mp3",
            "/Application/Assets/music/themes/BOPGAME3.mp3",
            "/Application/Assets/music/themes/BOPMAPA.mp3",
            "/Application/Assets/music/themes/BOPMENU.mp3",
            "/Application/Assets/music/themes/BOPyoulostAida.mp3",
            "/Application/Assets/music/themes/BOPyoulostButterfly.mp3",
            "/Application/Assets/music/themes/BOPyoulostCarmen.mp3",
            "/Application/Assets/music/themes/BOPyoulostValkiria.mp3",
            "/Application/Assets/music/themes/BOPyoulostSalome.mp3",
            "/Application/Assets/music/themes/BOPyouwinAida.mp3",
            "/Application/Assets/music/themes/BOPyouwinButterfly.mp3",
            "/Application/Assets/music/themes/BOPyouwinCarmen.mp3",
            "/Application/Assets/music/themes/BOPyouwinValkiria.mp3",
            "/Application/Assets/music/themes/BOPyouwinSalome.mp3",
            "/Application/Assets/music/themes/meltazo_intro.mp3"
        };

        /// <summary>
        /// The single live theme player and its Bgm. They are created and disposed together in
        /// PlayTheme, and both are null while no theme plays.
        /// </summary>
        static BgmPlayer themePlayer = null;
        static Bgm themeSong = null;

        /// <summary>
        /// Forty-five paths, one for each SFXSong value before None, matched by position.
        /// </summary>
        static string[] _sfxsong =
        {
            "/Application/Assets/music/constructions/derrumbeBueno.wav",
            "/Application/Assets/music/constructions/grietaBueno.wav",
            "/Application/Assets/music/constructions/herreria_cut.wav",
            "/Application/Assets/music/constructions/levelDown.wav",
            "/Application/Assets/music/constructions/levelUp.wav",
            "/Application/Assets/music/constructions/sierraLoop.wav",
            "/Application/Assets/music/menu/botonNo1.wav",
            "/Application/Assets/music/menu/botonNo2.wav",
            "/Application/Assets/music/menu/botonSi1.wav",
            "/Application/Assets/music/menu/botonSi3.wav",
            "/Application/Assets/music/menu/SingleClick.wav",
            "/Application/Assets/music/professions/abucheo3.wav",
            "/Application/Assets/music/professions/aplauso2.wav",
            "/Application/Assets/music/professions/ebanistaNEW2.wav",
            "/Application/Assets/music/professions/electricistaNEW2.wav",
            "/Application/Assets/music/professions/productorNEW2.wav",
            "/Application/Assets/music/professions/tramoyista3.wav",
            "/Application/Assets/music/units/CREACION/sonido_on_cut.wav",
            "/Application/Assets/music/units/LUCHA/estrellaNinja1.wav",
            "/Application/Assets/music/units/LUCHA/estrellaNinja2.wav",
            "/Application/Assets/music/units/LUCHA/flecha1.wav",
            "/Application/Assets/music/units/LUCHA/flecha2.wav",
            "/Application/Assets/music/units/LUCHA/hit1.wav",
            "/Application/Assets/music/units/LUCHA/hit2.wav",
            "/Application/Assets/music/units/LUCHA/hit3.wav",
            "/Application/Assets/music/units/LUCHA/hit4.wav",
            "/Application/Assets/music/units/LUCHA/hit5.wav",
            "/Application/Assets/music/units/LUCHA/hit6.wav",
            "/Application/Assets/music/units/LUCHA/hit7.wav",
            "/Application/Assets/music/units/LUCHA/hit9.wav",
            "/Application/Assets/music/units/LUCHA/hit10.wav",
            "/Application/Assets/music/units/LUCHA/hit11.wav",
            "/Application/Assets/music/units/LUCHA/toroAcortada.wav",
            "/Application/Assets/music/units/LUCHA/trabuco1.wav",
            "/Application/Assets/music/units/LUCHA/trabuco2.wav",
            "/Application/Assets/music/units/LUCHA/trabuco3.wav",
            "/Application/Assets/music/units/MUERTE/grito1.wav",
            "/Application/Assets/music/units/MUERTE/grito2.wav",
            "/Application/Assets/music/units/MUERTE/grito3.wav",
            "/Application/Assets/music/units/MUERTE/grito4.wav",
            "/Application/Assets/music/units/MUERTE/grito5.wav",
            "/Application/Assets/music/units/MUERTE/grito6.wav",
            "/Application/Assets/music/units/MUERTE/grito7.wav",
            "/Application/Assets/music/units/MUERTE/grito8.wav",
            "/Application/Assets/music/units/MUERTE/grito9.wav"
        };

        /// <summary>
        /// Parallel lists: players[i] was created from sounds[i], so they must always be added and
        /// removed together.
        /// </summary>
        static List<Sound> sounds = new List<Sound>();
        static List<SoundPlayer> players = new List<SoundPlayer>();
        
        /// <summary>
        /// Records the last requested theme, even None. This lets PlayTheme tell a repeat request
        /// from a change.
        /// </summary>
        static ThemeSong _currentTheme = ThemeSong.None;

        public static ThemeSong CurrentTheme
        {
            get { return _currentTheme; }
            private set { _currentTheme = value; }
        }

        /// <summary>
        /// Changes only the running theme player. Sound effects read Game.options.GameSFX once,
        /// when each one starts.
        /// </summary>
        public static void SetSoundVolume(float volume)
        {
            if (themePlayer != null) themePlayer.Volume = volume;
        }

        /// <summary>
        /// Asking for the theme already recorded does nothing, so that track keeps playing and the
        /// loop and rate arguments are ignored. Calling with no arguments (None) stops the current
        /// theme.
        /// </summary>
        public static void PlayTheme(ThemeSong song = ThemeSong.None, bool loop = true, float playbackRate = 1f)
        {
            // The old player is stopped and both objects are disposed before new ones are made.
            // Nulling them keeps the null checks here and in SetSoundVolume accurate.
            if (themePlayer != null && CurrentTheme != song)
            {
                themePlayer.Stop();
                themePlayer.Dispose();
                themeSong.Dispose();
                themePlayer = null;
                themeSong = null;
            }
            // A new Bgm is loaded from the table each time the theme changes. Nothing is cached
            // between changes.
            if (song != ThemeSong.None && CurrentTheme != song)
            {
                themeSong = new Bgm(_theme[(int)song]);
                themePlayer = themeSong.CreatePlayer();
                themePlayer.Loop = loop;
                themePlayer.Volume = Game.options.GameSound;
                themePlayer.PlaybackRate = playbackRate;
                themePlayer.Play();
            }
            CurrentTheme = song;
        }

        public static void PlaySound(SFXSong song)
        {
            if (song == SFXSong.None) return;
            Sound soundSong = new Sound(_sfxsong[(int)song]);
            SoundPlayer player = soundSong.CreatePlayer();
            player.Volume = Game.options.GameSFX;
            player.Play();
            sounds.Add(soundSong);
            players.Add(player);

            // Sweeps finished effects, including older ones. Only a new PlaySound call does this,
            // so stopped players stay in memory until the next effect plays. The i-- re-examines
            // the entry that shifted into slot i after RemoveAt.
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Status == SoundStatus.Stopped)
                {
                    players[i].Dispose();
                    sounds[i].Dispose();
                    players.RemoveAt(i);
                    sounds.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Maps a profession's ordinal to a fixed effect. Any value at or above num_professions
        /// plays nothing.
        /// </summary>
        public static void PlayProfessionSound(Game.ProfessionType profession)
        {
            if (profession >= Game.ProfessionType.num_professions) return;

            // Array order matters: profession 0 plays Applause, 1 plays Cabinetmaker, and so on
            // through Sceneshifter at index 5.
            SFXSong[] professions = { SFXSong.Applause, SFXSong.Cabinetmaker, SFXSong.Electrician, SFXSong.Producer, SFXSong.Public, SFXSong.Sceneshifter };
            Music.PlaySound(professions[(int)profession]);
        }
    }
}
