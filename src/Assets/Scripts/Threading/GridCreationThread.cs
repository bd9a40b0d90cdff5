/*
 * Background job that fills the grid cache with requested counts of easy, medium, hard and devil
 * grids, generating one grid per loop pass until all counts reach zero.
 */
using Assets;

public class GridCreationThread : ThreadingBase
{
    private int _nbEasy;
    private int _nbMedium;
    private int _nbHard;
    private int _nbDevil;

    public void Start(int nbEasy, int nbMedium, int nbHard, int nbDevil)
    {
        _nbEasy = nbEasy;
        _nbMedium = nbMedium;
        _nbHard = nbHard;
        _nbDevil = nbDevil;
        Start();
    }

    protected override void ThreadFunction()
    {
        while (_nbEasy > 0 || _nbMedium > 0 || _nbHard > 0 || _nbDevil > 0)
        {
            ExtendedGridObject gridObject = null;

            // Picks the difficulty with the strictly largest remaining count, Easy before Medium,
            // and ties fall through. For example, easy 2 and medium 2 produce Medium, Easy,
            // Medium, Easy.
            if (_nbEasy > _nbMedium && _nbEasy > _nbHard && _nbEasy > _nbDevil)
            {
                _nbEasy--;
                gridObject = Grid.CreateGridForNormalMode(Difficulty.Easy);
            }
            else if(_nbMedium > _nbHard && _nbMedium > _nbDevil)
            {
                _nbMedium--;
                gridObject = Grid.CreateGridForNormalMode(Difficulty.Medium);
            }
            else
            {
                // Hard and Devil share one generator: the grid is rated and either kept as Devil
                // or relabelled Hard. If that kind's count is already zero, the grid is dropped
                // and the loop tries again.
                gridObject = Grid.CreateGridForNormalMode(Difficulty.Devil);

                if (Grid.RateIfDevilLevelGrid(gridObject.CurrentGrid))
                {
                    if (_nbDevil <= 0)
                    {
                        continue;
                    }

                    _nbDevil--;
                }
                else
                {
                    if (_nbHard <= 0)
                    {
                        continue;
                    }

                    _nbHard--;
                    gridObject.Difficulty = Difficulty.Hard;
                }
            }

            GridCacheManager.Instance.AddGridAndSaveCache(gridObject);
        }
    }
}
