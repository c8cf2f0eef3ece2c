/*
 * Provides static lookups for a tips screen, keyed by character id: a display name, a profile
 * text, and a left or right position for the image, name or message. All three lookups index their
 * tables the same way, and each table holds 20 entries. Negative ids and ids past the end fall
 * back to entry 0, which is empty for the text tables and the left layout for positions. The
 * tables are rebuilt on every call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TipsTextData
{

    /// <summary>
    /// キャラ名を出す
    /// </summary>
    /// <returns>The character name.</returns>
    /// <param name="id">Id.</param>
    public static string GetCharacterName(long id)
    {
        //Char
        string[] CharacterName = new string[] 
            {
                string.Empty,
                "結城 友奈",
                "東郷 美森",
                "犬吠埼 風",
                "犬吠埼 樹",
                "三好 夏凜",
                "鷲尾 須美",
                "三ノ輪 銀",
                "乃木 園子(小学生)",
                "乃木 若葉",
                "土居 球子",
                "伊予島 杏",
                "郡 千景",
                "高嶋 友奈",
                "白鳥 歌野",
                "乃木 園子(中学生)",
                 "秋原 雪花",
                 "古波蔵 棗",
                 "上里 ひなた",
                 "藤森 水都"
            };

        // The bound comes from the table length, so adding a name extends the valid range of ids
        // with no other change; for example, id 20 against 20 entries returns the empty entry.
        if (id < 0 || id >= CharacterName.Length)
        {
            return CharacterName[0];
        }

        return CharacterName[id];
    }

    /// <summary>
    /// キャラのコメント
    /// </summary>
    /// <returns>The charactermessage.</returns>
    /// <param name="id">Id.</param>
    public static string GetChacatrerMessage(long id)
    {
        //Char
        string[] charactermessage = new string[]
            {
                string.Empty,
                "『結城友奈は勇者である』の主人公。脳天気だが、いかなる時も前向きで、イザという時に頼れるので、皆から一目置かれている。特技は親から教えてもらった武術。",
                "友奈の同級生で親友。良き理解者。家も隣同士で、よく一緒に行動している。上品でおっとりしているが、パソコンやお菓子作り、その他諸々と多才で、濃ゆい一面を見せることも。",
                "勇者部部長。さばさばした性格で、人をぐいぐいと引っ張る魅力を持つ姉御肌。妹の樹が可愛くて仕方がない。家事万能であり、料理もうまい。そしてよく食べる。",
                "風の実の妹で、お姉ちゃん大好きっ子。小動物のような挙動が多く、姉の影に隠れがちだが勇者部唯一の１年生として日々頑張っている。占いが趣味で、特にタロットは結構当たると評判。",
                "大赦から派遣されてきた勇者。正式な訓練を積んでおり、精霊も人型と特殊。実力はあるがプライドが高く、負けず嫌いで人付き合いが苦手。",
                "『鷲尾須美は勇者である』の主人公。真面目で責任感があり、こうと決めたら曲げない性格。護国思想の持ち主で、使命に燃えている。家庭的な一面もあり、料理や和菓子作りは得意。武器は弓矢で、後方から仲間達を支援していく。",
                "元気いっぱいの火の玉ガール。運が悪く、しょっちゅうトラブルに出くわしているが、めげない。産まれたての弟の世話が楽しいという家族思い。\n武器は攻撃力の高い二丁の斧で、前衛を務める。",
                "天然気質で、日常はふんわりほんわかしており、どこか頼りないが、ここぞという時の発想力と、爆発力には定評があるお嬢様。三人のリーダー。武器は形状が変化できる槍で柔軟に器用に戦う。",
                "『乃木若葉は勇者である』の主人公。超がつくほど真面目な性格で、恩義や情けには報いを。攻撃されたら報復を旨とする。凛々しい外見でファンも多いが、単純ゆえ嘘にすぐ引っかかるなど天然さが垣間見えることも。",
                "わんぱくで、落ち着きがない少女。敵に突撃しては周囲をハラハラさせている。後輩の伊予島杏とは出会ってから意気投合し、姉妹のように仲が良く彼女は自分が守ると強く思っている。",
                "本が手放せない程、読書が大好き。特に恋愛モノが好物で、よく恋愛小説を読んでは涙する泣き虫なところも。フィジカル的にも、勇者の中では明らかに弱いが何かと役に立とうと頑張っている。",
                "過去、内気な性格に目をつけられていじめられ、友達もいなかったが、勇者に選ばれてからは周囲の目が一変。彼女の心境に変化が起こる。明るい高嶋友奈の人柄に惹かれて彼女には心を開いている。",
                "明るく元気いっぱいでチームのムードメーカー。他人の気持ちに敏感で、周囲に気を遣う子。自分が選ばれた事を誇りに思い終末戦争に身を投じる。私生活などにおいては謎も多い。",
                "諏訪地域をたった1人で守る勇者。自分をアピールしたがる陽気な性格だ。農業にどっぷりハマり中。将来の夢は農業王になること。諏訪を治める神が使用した武器\"藤蔓\"と同じ霊力が宿った武器を用いて戦う。",
                "先代の勇者。日常生活が困難になるほど身体の機能を失っており、その体で友奈と東郷に伏せられていた勇者の真実を伝える。本来は、ぼーっとするのが大好きな、明るいのんびり屋さん。",
                "西暦の時代に、北海道、旭川市のカムイコタン周辺で戦っていた勇者。明るく社交性の高い性格で、友人の多い中学２年生。笑顔は絶やさないが、その裏では、かなりクレバーで計算して立ち回る事が多い。",
                "西暦の時代に、沖縄、南城市の海で戦っていた勇者。長身で褐色、一見怖い不良のような外見だが、その心はとても優しい。生まれついての無口だが、一度口にしたことは必ず守り、面倒見が良い。",
                "巫女の一人。若葉の幼馴染で大の親友。面倒見の良い性格で、良く若葉の世話をしている。若葉の耳掃除が得意。本当に同じ歳か、などと良く言われる。",
                "神の声を聞く、巫女の力に目覚めた少女。神託を受け勇者である歌野を支える。明るい歌野とは正反対に近い性格で、ややネガティブ。",
            };
        // Same range rule as the name lookup: ids outside 0 to 19 return the empty entry.
        if (id < 0 || id >= charactermessage.Length)
        {
            return charactermessage[0];
        }
            
        return charactermessage[id];
    }

    /// <summary>
    /// Selects which pair of left and right coordinates GetPosition uses.
    /// </summary>
    public enum PosType
    {
        ImagePos,
        NamePos,
        MessagePos
    }

    /// <summary>
    /// 画像/テキスト/メッセージの座標を設定
    /// </summary>
    /// <returns>The position.</returns>
    /// <param name="id">Id.</param>
    /// <param name="type">PosType</param>
    public static Vector2 GetPosition(long id, PosType type)
    {        
		// Both values stay at zero only when type matches no case, such as an integer cast to
		// PosType that is outside the enum.
		Vector2 LeftValue = new Vector2(0f, 0f);   // キャラのLeft画像のpos
        Vector2 RightValue = new Vector2(0f, 0f);  // キャラのRight画像のvec
       
        Vector2[] PosTypeName;

        // Each case fixes one left and one right coordinate; for images the left x is negative and
        // the right x positive, while for names and messages the signs are reversed.
        switch (type)
        {
            case PosType.ImagePos:
                LeftValue = new Vector2(-482.0f, 15.0f);
                RightValue = new Vector2(462.0f, 15.0f);
                break;

            case PosType.NamePos:
                LeftValue = new Vector2(245.0f, 250.0f);
                RightValue = new Vector2(-220.0f, 250.0f);
                break;

            case PosType.MessagePos:
                LeftValue = new Vector2(245.0f, -120.0f);
                RightValue = new Vector2(-220, -120.0f);
                break;
        }

        // Holds one side per id, indexed like the name table; for example, id 3 with NamePos gives
        // entry 3, RightValue, which is (-220, 250), and id 1 with ImagePos gives (-482, 15).
        PosTypeName = new[] 
        {
            LeftValue,                       
            LeftValue,                     
            RightValue,                  
            RightValue,                
            LeftValue,
            LeftValue,                               
            RightValue,                      
            LeftValue,
            LeftValue,                          
            RightValue,                       
            LeftValue,                      
            RightValue,       
            LeftValue,
            LeftValue,                             
            RightValue,                 
            RightValue,                      
            LeftValue,
            RightValue,                         
            LeftValue,                      
            RightValue
        };
        

        // Falls back to entry 0, which is LeftValue, so an unknown id gets the left layout rather
        // than a zero vector.
        if (id < 0 || id >= PosTypeName.Length)
        {
            return PosTypeName[0];
        }

        return PosTypeName[id];

    }

}
