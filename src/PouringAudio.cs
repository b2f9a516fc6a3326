/*
 * Serializable inspector entry that pairs ingredient type, consistency, physical form and a
 * temperature with an AudioEvent. AudioPouringStorage matches on these fields and treats
 * Temperature as a lower bound.
 */
using System;
using UnityEngine;

[Serializable]
public class PouringAudio
{
    [SerializeField] private IngredientType _ingredientType;
    [SerializeField] private Consistency _consistency;
    [SerializeField] private PhysicalForm _physicalForm;
    [SerializeField] private float _temperature;
    [SerializeField] private AudioEvent _audioDatabase;

    public IngredientType IngredientType => _ingredientType;
    public Consistency Consistency => _consistency;
    public PhysicalForm PhysicalForm => _physicalForm;
    public float Temperature => _temperature;
    public AudioEvent AudioDatabase => _audioDatabase;
}
