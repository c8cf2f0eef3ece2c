/*
 * Switches the movie factory to the Y3 creator, adds a movie component to target, and sets it to
 * autoplay and loop movie.usm at its native size.
 */
using UnityEngine;

public class CriMovieExample : MonoBehaviour
{
    public GameObject target;

    // Use this for initialization
    void Start()
    {
        // biscuit.Movie.Factory.AddMovieComponentの実行前にMovieのクリエイターを変更しておく
        biscuit.Movie.Factory.ChangeCreator(new Y3.Movie.Creator());

        biscuit.Movie.Factory.AddMovieComponent(target);

        // If the added component is not a Y3.Movie.Player, nothing is configured.
        Y3.Movie.Player comp = target.GetComponent <Y3.Movie.Player>();
        if ( comp != null ) {
            // ムービ自動再生をtrue
            comp.AutoPlay = true;
            // 終了後自動ループ再生をtrue
            comp.Loop = true;
            // 再生サイズはムービーサイズに合わせる
            comp.Size = biscuit.Movie.PlaySize.FitMovie;
            // 最終表示で利用するGameObject Objectを入れる。
            // nullの場合は本オブジェクトにRawImageを追加して利用するので表示時に画像が読め込めない場合は
            // Objectのマテリアルが書き換えられてしまう点に留意
            comp.Target = target;
            // 再生ムービーを入れる
            comp.MovieName = "movie.usm";
        }
    }
}
