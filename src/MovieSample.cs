/*
 * Calls Factory.AddMovieComponent on the target object, then reads its Player component, sets
 * MovieName and calls Play.
 */
using UnityEngine;
using biscuit.Movie;

public class MovieSample : MonoBehaviour
{
    public GameObject playerObject;

    public void OnButtonClick()
    {
        Factory.AddMovieComponent(playerObject);
        Player player = playerObject.GetComponent<Player>();
        player.MovieName = "movie.mp4";
        player.Play();
    }
}
