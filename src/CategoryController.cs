/*
 * Registers on Start for UpdateCategoryDetailMessage and forwards each message that carries
 * non-null monster data to the CategoryView detail panel. Messages with null data are ignored.
 */
using Frictionless;
using UnityEngine;

[RequireComponent(typeof(CategoryView))]
public class CategoryController : MonoBehaviour {

    [SerializeField]
    private CategoryView view;


    void Start()
    {
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<UpdateCategoryDetailMessage>(HandleUpdateCategoryDetailMessage);
    }

    protected void HandleUpdateCategoryDetailMessage(UpdateCategoryDetailMessage message)
    {
        if(message.MonsterData != null)
        {
            view.ShowDetailMonster(message.MonsterData);
        }
    }

}
