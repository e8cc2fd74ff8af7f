namespace SnelMenu;

/// <summary>
/// De ingebouwde iconen: naam (kebab case, zoals in IconCategories) naar het tekenpunt in de
/// iconenlettertypen van Windows ("Segoe Fluent Icons" en "Segoe MDL2 Assets").
/// Bron: het npm-pakket @fluentui/font-icons-mdl2 8.5.74 (lib-commonjs/fabric-icons*.js).
/// De laatste regels geven namen die daar anders heten het teken met dezelfde betekenis (file =
/// Document, left = Back, right = Forward, chevron = ChevronRight, close = Cancel, music =
/// MusicInCollection, apps = AllApps, gear = Settings, power = PowerButton, terminal =
/// CommandPrompt, star = FavoriteStar).
/// </summary>
internal static class IconGlyphs
{
    private const string Data = """
        folder=E8B7 folder-horizontal=F12B folder-open=E838 open-folder-horizontal=ED25 library=E8F1
        memo=E77C clipboard-list=F0E3 paste=E77F copy=E8C8 cut=E8C6 save=E74E import=E8B5
        import-mirrored=EA52 import-all-mirrored=EA53 export=EDE1 export-mirrored=EDE2 attach=E723
        knowledge-article=F000 dictionary=E82D read=E8C3 reading-mode=E736 label=E932 tag=E8EC print=E749
        upload=E898 download=E896 page-left=E760 page-right=E761 generic-scan=EE6F up=E74A down=E74B
        chevron-down=E70D chevron-down-med=E972 chevron-down-small=E96E chevron-left=E76B
        chevron-left-med=E973 chevron-left-small=E96F chevron-right-med=E974 chevron-right-small=E970
        chevron-up=E70E chevron-up-med=E971 chevron-up-small=E96D caret-down-solid8=EDDC
        caret-left-solid8=EDD9 caret-right-solid8=EDDA caret-right8=EDD6 chrome-back=E830
        chrome-back-mirrored=EA47 go=E8AD go-mirrored=EA4F return-key=E751 horizontal-tab-key=E7FD
        scroll-up-down=EC8F undo=E7A7 redo=E7A6 refresh=E72C sync=E895 history=E81C recent=E823 switch=E8AB
        add=E710 add-to=ECC8 clear=E894 delete=E74D edit=E70F edit-mirrored=EB7E erase-tool=E75C crop=E7A8
        filter=E71C search=E721 zoom=E71E zoom-in=E8A3 zoom-out=E71F more=E712 repair=E90F design=EB3C
        color=E790 color-solid=F354 link=E71B pin=E718 pinned=E840 view=E890 red-eye=E7B3 chrome-close=E8BB
        chrome-minimize=E921 chrome-restore=E923 chrome-full-screen=E92D dock-left=E90C dock-right=E90D
        open-in-new-window=E8A7 back-to-window=E73F full-screen=E740 fit-page=E9A6 collapse-content=F165
        collapse-content-single=F166 explore-content=ECCD explore-content-single=F164 slideshow=E786
        play=E768 pause=E769 stop=E71A fast-forward=EB9D rewind=EB9E next=E893 previous=E892 repeat-all=E8EE
        repeat-one=E8ED record2=EA3F music-note=EC4F video=E714 video-solid=EA0C camera=E722 photo2=EB9F
        picture=E8B9 microphone=E720 speakers=E7F5 headset=E95B volume0=E992 volume1=E993 volume2=E994
        volume3=E995 equalizer=E9E9 streaming=E93E webcam2=E960 presence-chicklet-video=E979 gif=F4A9
        ringer=EA8F game=E7FC mail=E715 message=E8BD megaphone=E789 phone=E717 dialpad=E75F
        communications=E95A contact=E77B people=E716 accounts=E910 family=EBDA emoji2=E76E like=E8E1
        dislike=E8E0 heart=EB51 heart-fill=EB52 heart-broken=EA92 send=E724 send-mirrored=EA63 pc1=E977
        this-pc=EC4E tablet=E70A usb=E88E devices3=EA6C keyboard-classic=E765 system=E770 code=E943
        developer-tools=EC7A bug=EBE8 diagnostic=E9D9 robot=E99A puzzle=EA86 wifi-ethernet=EE77 globe=E774
        world=E909 cloud=E753 action-center=E91C lock=E72E unlock=E785 fingerprint=E928 permissions=E8D7
        protected-document=E8A6 accept=E8FB check-mark=E73E completed=E930 completed-solid=EC61
        check-list=E9D5 warning=E7BA error=E783 error-badge=EA39 info=E946 info-solid=F167 info2=EA1F
        help=E897 important=E8C9 incident-triangle=E814 unknown=E9CE status-circle-block=F140
        status-circle-ring=F138 status-error-full=EB90 progress-ring-dots=F16A checkbox=E739
        checkbox-composite=E73A checkbox-composite-reversed=E73D checkbox-fill=E73B radio-btn-on=ECCB
        radio-btn-off=ECCA circle-fill=EA3B circle-ring=EA3A circle-shape-solid=F63C full-circle-mask=E91F
        bullseye=F272 asterisk=EA38 line=F4FC pie-single=EB05 airplane=E709 airplane-solid=EB4C bus=E806
        bus-solid=EB47 car=E804 ferry=E7E3 ferry-solid=EB48 train=E7C0 train-solid=EB4D map-pin=E707
        map-layers=E81E location=E81D parking-location=E811 parking-location-mirrored=EA5E city-next=EC06
        city-next2=EC07 brightness=E706 lower-brightness=EC8A light=E793 lightbulb=EA80 lightning-bolt=E945
        drop=EB42 frigid=E9CA wind-direction=EBE6 speed-high=EC4A shop=E719 shopping-cart=E7BF market=EAFC
        bank=E825 payment-card=E8C7 stock-up=EB11 stock-down=EB0F emi=E731 calculator=E8EF
        calculator-addition=E948 calculator-equal-to=E94E calculator-multiply=E947
        calculator-percentage=E94C calendar=E787 date-time=EC92 date-time-mirrored=EE93 stopwatch=E916
        work=E821 education=E7BE health=E95E calories=ECAD cafe=EC32 construction-cone=E98F home=E80F
        home-solid=EA8A favorite-star-fill=E735 flag=E7C1
        file=E8A5 left=E72B right=E72A chevron=E76C close=E711 music=E940 apps=E71D gear=E713 power=E7E8
        terminal=E756 star=E734
        """;

    /// <summary>Naam -> tekenpunt, hoofdletterongevoelig; één keer uit <see cref="Data"/> gelezen.</summary>
    public static readonly Dictionary<string, char> Table = Data
        .Split([' ', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries)
        .Select(pair => pair.Split('='))
        .ToDictionary(p => p[0], p => (char)Convert.ToInt32(p[1], 16), StringComparer.OrdinalIgnoreCase);
}
