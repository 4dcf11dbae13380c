#!/usr/bin/env python3
"""Write the blank placeholder assets next to this script (src/Assets/).

Images become fully transparent RGBA PNGs; fonts and sounds become empty files.
Each table entry is "name" or "name:WxH"; a name without extension is a .png and
an image without a size is 128x128. Run: python3 src/Assets/make_placeholders.py
"""
import os
import struct
import zlib

ROOT = os.path.dirname(os.path.abspath(__file__))
OPERAS = "aida butterfly carmen salome valkiria".split()
SCREEN = "480x272"  # images stretched to the viewport (960x544 aspect)


def seq(fmt, n, size=""):
    return " ".join(fmt % i + size for i in range(n))


def each_opera(fmt, size=""):
    return " ".join(fmt % o + size for o in OPERAS)


FILES = {
    "fonts": "GoodDog.ttf Japanese.ttf",
    "images": "copyright:256x32",
    "images/backgrounds/common": "death_smoke:128x320 escenario_120:120x40 fire:32x32"
        " lluvia:8x32 null_tower:64x128 suelo_escenario:512x256 fondo_cielo:512x256"
        " fondo_cielo_noche:512x256 fondo_montanas:512x192 fondo_ciudad:256x128",
    "images/menu/backgrounds": "globalmap:1024x768",
    "images/menu/choose_armie": each_opera("%s") + " no_cartel billboard_tittle:256x48"
        " boton_estados:160x50 boton_fondo:180x66 candado ejercitos:256x320"
        " papers:300x100 shadow:48x48",
    "images/menu/common": "ceta:64x64 circulo:64x64 ene:64x64 ese:64x64 gancho:64x64"
        " rayo:64x64 curtain_close:480x270 curtain_open:480x270 pa:16x16 pa1:16x16"
        " pd:16x16 pd1:16x16 profile",
    "images/menu/credits": "Logo_Ministerio_Cultura_512_128:512x128 credits_background:"
        + SCREEN + " logo_cocos2d:128x64 logo_dormetix:128x64 logo_norvivo:256x128"
        " logo_velnelin:128x64 norvevel_logo_black_512:512x256",
    "images/menu/end_of_game": "cup_bronze:64x64 cup_gold:64x64 cup_silver:64x64"
        " marionetista:128x256 " + each_opera("wallpaper_%s:", SCREEN),
    "images/menu/hud": "arco:32x32 ataque:32x32 corazon:32x32 nivel:32x32"
        " background_queue:312x52 background_stats:200x60 castles_hud:16x16 flag_hud:16x16"
        " puppets_hud:16x16 courtain:128x363 event_billboard:320x96"
        " hud_background_castle:170x170 hud_background_tower:120x170 hud_dinero:130x130"
        " hud_tiempo:130x130 hud_pausa:48x96 hud_wave:128x48 minimap:300x40"
        " popularity_icon:24x24 queue_time:40x400 "
        + each_opera("constru_hud_%s:111x364") + " " + each_opera("queue_hud_%s:80x240"),
    # The Train strip of six icons (1.5x, 56-px gaps) fits between the screen's left edge and Back.
    "images/menu/hud/Profesiones": "Atrezzista:20x20 Ebanista:20x20 Electricista:20x20"
        " Productor:20x20 Publico:20x20 Tramoyista:20x20 bak:" + SCREEN +
        " profesion_hud:256x64 profesion_hud_simbolos:32x192"
        " profesion_hud_simbolos_map:32x192 profesiones_esfera_tiempo:48x48",
    "images/menu/intro/Frames": seq("frame_%03d:", 4, SCREEN),
    "images/menu/mainMenuScene": "botones_nubes:250x340 botones_nubes_pulsadas:400x300"
        " contest_button1:128x64 pancartas:240x100 pancartas_clicadas:160x240 puppet_contest",
    "images/menu/map": "accesible:32x32 no_accesible:32x32 ganado:32x32 perdido:32x32"
        " billboard_long_strings:400x300 boton:200x50 flecha_mapa:32x32"
        " meteo_icons:64x256 tabla_mapa:300x80",
    "images/menu/map/caminos": "anchorage_seattle bismark_cheyenne bismark_detroit"
        " cambridge_newyork charleston_miami charleston_neworleans cheyenne_lasvegas"
        " cheyenne_santafe dallas_houston dallas_santafe detroit_cambridge detroit_nashville"
        " dodgecity_cheyenne dodgecity_dallas helena_bismark helena_cheyenne houston_honolulu"
        " lasvegas_losangeles lasvegas_phoenix lasvegas_sanfrancisco miami_neworleans"
        " nashville_charleston nashville_dodgecity neworleans_dallas newyork_washington"
        " sanfrancisco_losangeles santafe_honolulu santafe_phoenix seattle_helena"
        " seattle_sanfrancisco washington_charleston washington_nashville",
    "images/menu/n_game": "n_game_icons:300x350 n_game_options:200x320 n_game_tittle:250x460",
    "images/menu/options": "opt_icon:240x60 opt_icon2:240x60 opt_icon3:240x60"
        " opt_sliders:40x80 opt_sliders_background:" + SCREEN + " opt_tittle:260x300",
    "images/menu/pause": "pause_background:" + SCREEN +
        " pause_icons:300x280 pause_options:220x320",
    "images/menu/profiles": "profile_2:300x50 profile_back_icon:48x48"
        " profile_delete_option:120x60 profile_frame:300x200 profile_icons:200x400"
        " profile_options:480x100 profile_string:16x128 simbols:192x32",
    "images/menu/statistics": "statistics_frame:420x280 statistics_frame_empty:420x280",
    "images/menu/tutorial": "background:" + SCREEN + " buttons_group:340x320 fondo:560x320"
        " tutorial_button:300x60 tutorial_nube:200x100 " + " ".join(n + ":200x150" for n in
        "clima1 clima2 clima3 general juego modos_juego objetivo profesiones"
        " tropas1 tropas2 tropas3 tropas4".split()),
    "images/professions": "prof_01:256x64 prof_02:256x64 prof_03:256x64 prof_04:384x64"
        " prof_05:256x64 prof_06:256x64 prof_07:256x64",
    "images/psp": "title_secondarylayer:" + SCREEN,
    "images/psp/animations/background": seq("animacion_fondo_%d:", 14, SCREEN),
    "images/psp/animations/rope": seq("animacion_cuerda_%d:64x128", 9),
    "music/constructions": "derrumbeBueno.wav grietaBueno.wav herreria_cut.wav"
        " levelDown.wav levelUp.wav sierraLoop.wav",
    "music/menu": "SingleClick.wav botonNo1.wav botonNo2.wav botonSi1.wav botonSi3.wav",
    "music/professions": "abucheo3.wav aplauso2.wav ebanistaNEW2.wav electricistaNEW2.wav"
        " productorNEW2.wav tramoyista3.wav",
    "music/themes": "BOPGAME1.2.mp3 BOPGAME1.mp3 BOPGAME2.mp3 BOPGAME3.mp3 BOPMAPA.mp3"
        " BOPMENU.mp3 meltazo_intro.mp3 " + " ".join("BOPyou%s%s.mp3" % (r, o.capitalize())
        for r in ("lost", "win") for o in OPERAS),
    "music/units/CREACION": "sonido_on_cut.wav",
    "music/units/LUCHA": "estrellaNinja1.wav estrellaNinja2.wav flecha1.wav flecha2.wav"
        " toroAcortada.wav trabuco1.wav trabuco2.wav trabuco3.wav "
        + " ".join("hit%d.wav" % i for i in (1, 2, 3, 4, 5, 6, 7, 9, 10, 11)),
    "music/units/MUERTE": " ".join("grito%d.wav" % i for i in range(1, 10)),
}

# Army sheets: units 6x4 cells of 96 px, castles 1x2, towers 5x1, projectiles 1x1.
for o in OPERAS:
    units = " ".join("%s_%s%s:576x384" % (o, u, a) for u in
                     ("infantry", "archer", "cavalry", "siege") for a in ("", "_alt"))
    arrows = {"butterfly": "archer_arrow siege_arrow", "salome": "arrow siege_arrow"}
    units += "".join(" %s_%s:24x8" % (o, n) for n in arrows.get(o, "arrow").split())
    FILES["images/armies/army_%s/units" % o] = units
    FILES["images/armies/army_%s/constructions" % o] = " ".join(
        ["%s_castle_%d%s:128x256" % (o, n, a) for n in (1, 2, 3) for a in ("", "_alt")]
        + ["%s_tower%s:320x128" % (o, a) for a in ("", "_alt")])


def png(w, h):
    """A fully transparent 8-bit RGBA PNG (colour type 6)."""
    def chunk(kind, data):
        return (struct.pack(">I", len(data)) + kind + data
                + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF))
    raw = (b"\0" + b"\0" * 4 * w) * h  # filter byte 0 + pixels, per row
    return (b"\x89PNG\r\n\x1a\n"
            + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


count = 0
for folder, entries in FILES.items():
    os.makedirs(os.path.join(ROOT, folder), exist_ok=True)
    for entry in entries.split():
        name, _, size = entry.partition(":")
        if name.endswith((".ttf", ".mp3", ".wav")):
            data = b""
        else:
            name += ".png"
            w, h = map(int, (size or "128x128").split("x"))
            data = png(w, h)
        with open(os.path.join(ROOT, folder, name), "wb") as f:
            f.write(data)
        count += 1
print("wrote %d files under %s" % (count, ROOT))
